// Stand-in for Telerik's tab view (Telerik.Maui.Controls: RadTabView, TabViewItem, TabViewHeaderItem,
// TabViewContentBase) and the Telerik XAML namespace: a real MAUI control that shows one header per
// item and the selected item's content; tapping a header or setting SelectedItem switches the shown item.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2022/xaml/maui", "Telerik.Maui.Controls")]

namespace Telerik.Maui.Controls;

/// <summary>
/// The tappable part of the tab view that carries a border.
/// </summary>
public class TabViewContentBase : Button
{
}

/// <summary>
/// One item's header: shows the item's HeaderText and is in the "Selected" visual state while its item is shown.
/// </summary>
public class TabViewHeaderItem : TabViewContentBase
{
    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        internal set
        {
            _isSelected = value;
            ChangeVisualState();
        }
    }

    protected override void ChangeVisualState()
    {
        if (IsSelected && IsEnabled)
        {
            VisualStateManager.GoToState(this, "Selected");
            return;
        }

        base.ChangeVisualState();
    }
}

public class TabViewItem : BindableObject
{
    public static readonly BindableProperty HeaderTextProperty =
        BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(TabViewItem));

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public View Content { get; set; }
}

public class RadTabView : ContentView
{
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem),
        typeof(TabViewItem), typeof(RadTabView), propertyChanged: (view, _, _) => ((RadTabView)view).ShowSelected());

    private readonly HorizontalStackLayout _headers = new();
    private readonly Grid _contents = new();

    public RadTabView()
    {
        Items.CollectionChanged += OnItemsChanged;
        var root = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
        Grid.SetRow(_contents, 1);
        root.Children.Add(_headers);
        root.Children.Add(_contents);
        Content = root;
    }

    public ObservableCollection<TabViewItem> Items { get; } = new();

    public TabViewItem SelectedItem
    {
        get => (TabViewItem)GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public Style HeaderItemStyle { get; set; }

    private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        _headers.Children.Clear();
        _contents.Children.Clear();
        foreach (var item in Items)
        {
            var header = new TabViewHeaderItem { Style = HeaderItemStyle };
            header.SetBinding(Button.TextProperty, new Binding(nameof(TabViewItem.HeaderText), source: item));
            header.Clicked += (_, _) => SelectedItem = item;
            _headers.Children.Add(header);
            if (item.Content != null)
            {
                _contents.Children.Add(item.Content);
            }
        }

        SelectedItem = Items.Contains(SelectedItem) ? SelectedItem : Items.FirstOrDefault();
        ShowSelected();
    }

    private void ShowSelected()
    {
        for (var i = 0; i < Items.Count; i++)
        {
            ((TabViewHeaderItem)_headers.Children[i]).IsSelected = Items[i] == SelectedItem;
            if (Items[i].Content != null)
            {
                Items[i].Content.IsVisible = Items[i] == SelectedItem;
            }
        }
    }
}
