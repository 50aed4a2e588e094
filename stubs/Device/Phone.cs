// Stand-in for the phone's screen and touch: it prints what the app shows as text, and turns a person's
// commands (one a line, typed or piped from a file) into taps, typing, answers to alerts and the phone's
// own moves (network, location, time passing).
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using CommunityToolkit.Maui.Views;
using Telerik.Maui.Controls;

namespace Cyrodor.Stubs;

public sealed class Phone
{
    const string Help = """
        tap <text or name>            tap a button, image button (by its image), tapped text, table cell, tab
        tap <list> <n> [text]         tap inside the n-th item of a list (its first tappable part without text)
        type <name> <text>            type into an entry or editor
        pick <name> <item>            choose a picker's item
        check <name> [on|off]         set a switch, check box or radio button (on unless off is given)
        time <name> HH:mm             set a time picker
        select <list> <n>             select the n-th item of a list
        refresh <name>                pull a refresh view
        back                          press the back button
        answer yes|no                 answer the open alert (any word closes a one-button alert)
        sign <name>                   draw on a signature pad
        photo <name>                  take a photo (the photo button or the camera)
        network on|off                switch the phone's network
        location <lat> <lon>|off      move the phone, or lose its fix
        wait <seconds>                let time pass (timers run)
        screen, help, quit
        """;

    readonly UiThread ui;
    readonly List<(AlertArguments Args, TaskCompletionSource<bool> Answer)> alerts = new();
    readonly ConditionalWeakTable<Element, ConditionalWeakTable<object, View>> itemViews = new();
    List<Shown> screen = new();
    List<Page> shownBefore = new();
    bool quit;

    public Phone(UiThread ui)
    {
        this.ui = ui;
        DeviceHost.Shown += (kind, text) => Console.WriteLine($"[{kind}] {text}");
    }

    // What the screen shows: one line each, and what tapping it does.
    sealed record Shown(Element View, string Kind, string Name, string Text, int Depth, Action Tap, Shown Item);

    /// <summary>
    /// MAUI's alert hook: the alert is shown until the person answers it.
    /// </summary>
    public Task<bool> Alert(Page page, AlertArguments args)
    {
        var answer = new TaskCompletionSource<bool>();
        alerts.Add((args, answer));
        Console.WriteLine(AlertLine(args));
        return answer.Task;
    }

    public void Quit() => quit = true;

    public void Run(TextReader input)
    {
        var lines = new Queue<string>();
        var arrived = new AutoResetEvent(false);
        new Thread(() =>
        {
            string line;
            do
            {
                line = input.ReadLine();
                lock (lines)
                {
                    lines.Enqueue(line);
                }
                arrived.Set();
            }
            while (line != null);
        }) { IsBackground = true }.Start();

        Settle();
        while (!quit)
        {
            // The next command; work the app queued meanwhile (a reply, an alert) shows a new screen.
            var seen = ui.LastWork;
            string line = null;
            var read = false;
            ui.RunUntil(() =>
            {
                lock (lines)
                {
                    read = lines.TryDequeue(out line);
                }
                return read || quit || ui.LastWork != seen;
            }, arrived);
            if (read && line == null)
            {
                break;
            }
            if (read)
            {
                Command(line);
            }
            else
            {
                Settle();
            }
        }
    }

    /// <summary>
    /// One command, as typed at the phone; the app then comes to rest and the screen is printed.
    /// </summary>
    public void Command(string line)
    {
        Console.WriteLine("> " + line);
        ShownBefore();
        try
        {
            Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception e)
        {
            Console.WriteLine("!! " + e.Message);
        }
        Settle();
    }

    /// <summary>
    /// The alerts open on the screen, oldest first.
    /// </summary>
    public IReadOnlyList<AlertArguments> Alerts => alerts.Select(i => i.Args).ToList();

    /// <summary>
    /// Lets the app come to rest (see UiThread.Settle), then prints the screen.
    /// </summary>
    public void Settle()
    {
        ShownBefore();
        // The app waits for the person when an alert is open or a modal page it showed since its
        // pending handlers began is on top (a handler awaiting that page's answer).
        ui.Settle(() => alerts.Count > 0 || Application.Current?.Windows.FirstOrDefault()?.Navigation.ModalStack.LastOrDefault() is { } top
            && !shownBefore.Contains(top));
        if (!quit)
        {
            Print();
        }
    }

    // The window's modal pages when no handler is pending: those the app shows later are new to the person.
    // While a handler is pending, the pages under the top one are not new either.
    void ShownBefore()
    {
        var stack = Application.Current?.Windows.FirstOrDefault()?.Navigation.ModalStack.ToList() ?? new();
        shownBefore = ui.Pending == 0 ? stack : shownBefore.Union(stack.SkipLast(1)).ToList();
    }

    void Do(string[] words)
    {
        string Rest(int from) => string.Join(' ', words.Skip(from));
        if (words.Length == 0)
        {
            return;
        }
        if (alerts.Count > 0 && words[0] is not ("answer" or "wait" or "screen" or "help" or "quit" or "network" or "location"))
        {
            Console.WriteLine("an alert is open: answer it first");
            return;
        }
        switch (words[0])
        {
            case "tap":
                Tap(words);
                break;
            case "type":
                var field = Find(words[1]).View;
                if (field is Entry entry) entry.Text = Rest(2); else ((Editor)field).Text = Rest(2);
                break;
            case "pick":
                var picker = (Picker)Find(words[1]).View;
                var index = picker.Items.ToList().FindIndex(i => i.Equals(Rest(2), StringComparison.OrdinalIgnoreCase));
                picker.SelectedIndex = index >= 0 ? index : throw new ArgumentException($"{picker.Items.Count} items, none is {Rest(2)}");
                break;
            case "check":
                Check(Find(words[1]).View, words.Length < 3 || words[2] == "on");
                break;
            case "time":
                ((TimePicker)Find(words[1]).View).Time = TimeSpan.Parse(words[2], CultureInfo.InvariantCulture);
                break;
            case "select":
                var item = ListItem(words[1], words[2]);
                if (Find(words[1]).View is ListView listView) listView.SelectedItem = item.View.BindingContext;
                else ((SelectableItemsView)Find(words[1]).View).SelectedItem = item.View.BindingContext;
                break;
            case "refresh":
                ((RefreshView)Find(words[1]).View).IsRefreshing = true;
                break;
            case "back":
                Back();
                break;
            case "answer":
                Answer(words.Length > 1 ? words[1] : "ok");
                break;
            case "sign":
                Sign(Find(words[1]).View);
                break;
            case "photo":
                Photo(Find(words[1]).View);
                break;
            case "network":
                DeviceHost.Facts.NetworkOn = words[1] == "on";
                break;
            case "location":
                if (words[1] == "off") DeviceHost.MoveTo(null, null);
                else DeviceHost.MoveTo(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "wait":
                var end = DateTime.Now.AddSeconds(double.Parse(words[1], CultureInfo.InvariantCulture));
                ui.RunUntil(() => DateTime.Now >= end);
                break;
            case "screen":
                break;
            case "help":
                Console.WriteLine(Help);
                break;
            case "quit":
                quit = true;
                break;
            default:
                Console.WriteLine("unknown command (help lists them)");
                break;
        }
    }

    // The screen

    static Page CurrentPage()
    {
        var window = Application.Current?.Windows.FirstOrDefault();
        var page = window?.Navigation.ModalStack.LastOrDefault() ?? window?.Page;
        PlatformLayer.Attach(page);
        while (page is IPageContainer<Page> { CurrentPage: not null } container)
        {
            page = container.CurrentPage;
        }
        return page;
    }

    void Print()
    {
        var page = CurrentPage();
        screen = page == null ? new() : Walk(page);
        Console.WriteLine(page == null ? "== (no window) ==" : $"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==");
        foreach (var shown in screen)
        {
            var text = shown.Kind switch
            {
                "label" => shown.Text,
                "item" => "#" + shown.Text,
                _ => $"[{shown.Kind}{(shown.Name == null ? "" : " " + shown.Name)}] {shown.Text}".TrimEnd()
            };
            Console.WriteLine(new string(' ', 2 + 2 * shown.Depth) + (shown.Kind == "label" && shown.Tap != null ? "[tap] " : "") + text);
        }
        foreach (var (args, _) in alerts)
        {
            Console.WriteLine("  " + AlertLine(args));
        }
    }

    static string AlertLine(AlertArguments args) =>
        $"ALERT {args.Title}: {args.Message} [{string.Join(" / ", new[] { args.Accept, args.Cancel }.Where(b => b != null))}]";

    List<Shown> Walk(Page page)
    {
        var shown = new List<Shown>();
        var fields = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (field.GetValue(page) is Element element)
            {
                fields.TryAdd(element, field.Name);
            }
        }
        var counts = new Dictionary<string, int>();

        Shown Add(Element view, string kind, string text, int depth, Action tap, Shown item, string name = null)
        {
            name ??= view.StyleId ?? view.AutomationId ?? fields.GetValueOrDefault(view);
            if (name == null && kind is "entry" or "editor" or "switch" or "check" or "radio" or "picker" or "time" or "date" or "list" or "refresh")
            {
                name = kind + (counts[kind] = counts.GetValueOrDefault(kind) + 1);
            }
            var disabled = view is VisualElement { IsEnabled: false } ? " (disabled)" : "";
            var line = new Shown(view, kind, name, text + disabled, depth, tap, item);
            shown.Add(line);
            return line;
        }

        void Visit(Element view, int depth, Action tap, Shown item)
        {
            if (view is VisualElement { IsVisible: false })
            {
                return;
            }
            tap = OwnTap(view) ?? tap;
            switch (view)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.FormattedText?.ToString() ?? label.Text))
                    {
                        Add(label, "label", label.FormattedText?.ToString() ?? label.Text, depth, tap, item);
                    }
                    return;
                case Button button:
                    Add(button, "button", button.Text, depth, tap, item);
                    return;
                case ImageButton imageButton:
                    Add(imageButton, "image button", (imageButton.Source as FileImageSource)?.File ?? imageButton.Source?.ToString(), depth, tap, item);
                    return;
                case Entry entry:
                    Add(entry, "entry", $"\"{entry.Text}\" {entry.Placeholder}", depth, tap, item);
                    return;
                case Editor editor:
                    Add(editor, "editor", $"\"{editor.Text}\"", depth, tap, item);
                    return;
                case Switch toggle:
                    Add(toggle, "switch", toggle.IsToggled ? "on" : "off", depth, tap, item);
                    return;
                case CheckBox checkBox:
                    Add(checkBox, "check", checkBox.IsChecked ? "on" : "off", depth, tap, item);
                    return;
                case RadioButton radio:
                    Add(radio, "radio", $"{radio.Content} {(radio.IsChecked ? "on" : "off")}", depth, tap, item);
                    return;
                case Picker picker:
                    Add(picker, "picker", $"{picker.Title}: {string.Join(" | ", picker.Items)} -> {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(none)")}", depth, tap, item);
                    return;
                case TimePicker timePicker:
                    Add(timePicker, "time", timePicker.Time?.ToString(@"hh\:mm") ?? "(none)", depth, tap, item);
                    return;
                case DatePicker datePicker:
                    Add(datePicker, "date", datePicker.Date?.ToString("yyyy-MM-dd") ?? "(none)", depth, tap, item);
                    return;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        Add(table, "label", $"-- {section.Title} --", depth, null, item);
                        foreach (var cell in section)
                        {
                            var cellTap = OwnTap(cell);
                            if (cell is ViewCell viewCell) Visit(viewCell.View, depth, cellTap, item);
                            else Add(cell, "cell", (cell as TextCell)?.Text ?? cell.GetType().Name, depth, cellTap, item);
                        }
                    }
                    return;
                case ItemsView list:
                    Items(list, list.ItemsSource, list.ItemTemplate, depth);
                    return;
                case ListView list:
                    Items(list, list.ItemsSource, list.ItemTemplate, depth);
                    return;
                case Layout layout when BindableLayout.GetItemsSource(layout) != null:
                    var bound = Add(layout, "list", $"{layout.Count} items", depth, null, item);
                    for (var n = 0; n < layout.Count; n++)
                    {
                        Visit((Element)layout[n], depth + 2, null, Add((Element)layout[n], "item", $"{n + 1}", depth + 1, null, null, bound.Name));
                    }
                    return;
                case RefreshView refresh:
                    Add(refresh, "refresh", refresh.IsRefreshing ? "(refreshing)" : "", depth, null, item);
                    break;
            }
            var children = ((IVisualTreeElement)view).GetVisualChildren();
            if (Tabs(view) is { } tabs)
            {
                // A tab view (Telerik's RadTabView stand-in): its headers, then the selected tab's content.
                var selected = Property(view, "SelectedItem") ?? tabs.FirstOrDefault();
                foreach (var tab in tabs)
                {
                    Add(view, "tab", $"{Property(tab, "HeaderText")}{(tab == selected ? " (selected)" : "")}", depth, () => view.GetType().GetProperty("SelectedItem").SetValue(view, tab), item);
                }
                children = selected == null ? new List<IVisualTreeElement>() : new List<IVisualTreeElement> { (IVisualTreeElement)Property(selected, "Content") };
            }
            else if (children.Count == 0 && (view.StyleId != null || fields.ContainsKey(view)))
            {
                // A named control the device knows no more of (the camera view, the signature pad).
                Add(view, view.GetType().Name, "", depth, tap, item);
            }
            foreach (var child in children)
            {
                Visit((Element)child, depth, tap, item);
            }
        }

        void Items(Element list, IEnumerable source, DataTemplate template, int depth)
        {
            var items = source?.Cast<object>().ToList() ?? new List<object>();
            var shownList = Add(list, "list", $"{items.Count} items", depth, null, null);
            var views = itemViews.GetOrCreateValue(list);
            for (var n = 0; n < items.Count; n++)
            {
                var data = items[n];
                var view = views.GetValue(data, _ => ItemView(list, data, template));
                var selected = list is SelectableItemsView s && (s.SelectedItem == data || s.SelectedItems?.Contains(data) == true)
                    || list is ListView l && l.SelectedItem == data;
                Visit(view, depth + 2, null, Add(view, "item", $"{n + 1}{(selected ? " (selected)" : "")}", depth + 1, null, null, shownList.Name));
            }
        }

        Visit(page, 0, null, null);
        return shown;
    }

    // An item's view, made from the list's template as the platform's list does, bound to the item.
    static View ItemView(Element list, object data, DataTemplate template)
    {
        template = template is DataTemplateSelector selector ? selector.SelectTemplate(data, list) : template;
        var content = template?.CreateContent() ?? new Label { Text = data?.ToString() };
        var view = content is ViewCell cell ? cell.View : (View)content;
        view.BindingContext = data;
        view.Parent = list;
        return view;
    }

    static IList<object> Tabs(Element view) =>
        Property(view, "Items") is IEnumerable items && view.GetType().GetProperty("SelectedItem") != null
            && items.Cast<object>().ToList() is { Count: > 0 } tabs && tabs[0].GetType().GetProperty("HeaderText") != null
            ? tabs : null;

    static object Property(object target, string name) => target.GetType().GetProperty(name)?.GetValue(target);

    // Touch

    static Action OwnTap(Element view) => view switch
    {
        IButton button => () =>
        {
            button.Pressed();
            button.Released();
            button.Clicked();
        },
        Switch toggle => () => toggle.IsToggled = !toggle.IsToggled,
        CheckBox checkBox => () => checkBox.IsChecked = !checkBox.IsChecked,
        RadioButton radio => () => radio.IsChecked = true,
        Cell { IsEnabled: false } => null,
        Cell cell => () => typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cell, null),
        // A label with a tappable span (a link inside its text): the tap reaches the span's recognizers.
        Label label when label.FormattedText?.Spans.Any(i => i.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) == true => () =>
        {
            foreach (var gesture in label.FormattedText.Spans.SelectMany(i => i.GestureRecognizers).OfType<TapGestureRecognizer>())
            {
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gesture, new object[] { label, null });
            }
        },
        View tapped when tapped.GestureRecognizers.OfType<TapGestureRecognizer>().Any() => () =>
        {
            foreach (var gesture in tapped.GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gesture, new object[] { tapped, null });
            }
        },
        _ => null
    };

    Shown Find(string nameOrText) =>
        screen.FirstOrDefault(s => nameOrText.Equals(s.Name, StringComparison.OrdinalIgnoreCase))
        ?? screen.FirstOrDefault(s => nameOrText.Equals(s.Text?.Trim(), StringComparison.OrdinalIgnoreCase))
        ?? screen.FirstOrDefault(s => s.Text?.Contains(nameOrText, StringComparison.OrdinalIgnoreCase) == true)
        ?? throw new ArgumentException($"nothing on the screen is named or reads \"{nameOrText}\"");

    Shown ListItem(string list, string number) =>
        screen.FirstOrDefault(s => s.Kind == "item" && list.Equals(s.Name, StringComparison.OrdinalIgnoreCase) && s.Text.Split(' ')[0] == number)
        ?? throw new ArgumentException($"{list} has no item {number}");

    void Tap(string[] words)
    {
        Shown target;
        if (words.Length > 2 && int.TryParse(words[2], out _) && screen.Any(s => s.Kind == "list" && words[1].Equals(s.Name, StringComparison.OrdinalIgnoreCase)))
        {
            var item = ListItem(words[1], words[2]);
            var inside = screen.Where(s => s.Item == item).ToList();
            var text = string.Join(' ', words.Skip(3));
            target = text == ""
                ? inside.FirstOrDefault(s => s.Tap != null)
                : inside.FirstOrDefault(s => text.Equals(s.Name ?? s.Text?.Trim(), StringComparison.OrdinalIgnoreCase))
                    ?? inside.FirstOrDefault(s => s.Text?.Contains(text, StringComparison.OrdinalIgnoreCase) == true);
        }
        else
        {
            target = Find(string.Join(' ', words.Skip(1)));
        }
        if (target?.Tap == null)
        {
            Console.WriteLine("nothing to tap there");
        }
        else if (target.View is VisualElement { IsEnabled: false })
        {
            Console.WriteLine("it is disabled");
        }
        else
        {
            target.Tap();
        }
    }

    static void Check(Element view, bool on)
    {
        switch (view)
        {
            case Switch toggle:
                toggle.IsToggled = on;
                break;
            case CheckBox checkBox:
                checkBox.IsChecked = on;
                break;
            default:
                ((RadioButton)view).IsChecked = on;
                break;
        }
    }

    void Answer(string word)
    {
        if (alerts.Count == 0)
        {
            Console.WriteLine("no alert is open");
            return;
        }
        var (args, answer) = alerts[0];
        alerts.RemoveAt(0);
        answer.SetResult(args.Accept != null && (word is "yes" or "ok" || word.Equals(args.Accept, StringComparison.OrdinalIgnoreCase)));
    }

    // Android's back button: a modal page that does not handle it is closed; otherwise the window's
    // pages handle it (a navigation page goes back one page).
    static void Back()
    {
        var window = Application.Current?.Windows.FirstOrDefault();
        var modal = window?.Navigation.ModalStack.LastOrDefault();
        if (modal != null && !modal.SendBackButtonPressed())
        {
            window.Navigation.PopModalAsync();
        }
        else if (modal == null && window?.Page?.SendBackButtonPressed() != true)
        {
            Console.WriteLine("(nothing to go back to: Android would leave the app)");
        }
    }

    // sign: a finger draws one stroke on the signature pad (Telerik's RadSignaturePad, a stand-in in stubs/Platform).
    static void Sign(Element pad) =>
        ((RadSignaturePad)pad).AddStroke(new Microsoft.Maui.Graphics.Point[] { new(10, 40), new(40, 10), new(70, 40), new(100, 10) });

    // photo: the photo button is tapped (the app then has the camera view capture, and DeviceHost.Camera
    // takes the picture); a camera view (the toolkit's CameraView stand-in) named directly captures.
    static void Photo(Element view)
    {
        if (OwnTap(view) is { } tap)
        {
            tap();
        }
        else
        {
            ((CameraView)view).CaptureImage(CancellationToken.None);
        }
    }
}
