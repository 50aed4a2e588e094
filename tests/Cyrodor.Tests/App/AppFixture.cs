using System.Text.Json;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Stubs;
using Cyrodor.Tests.Api;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Cyrodor.Tests.App;

/// <summary>
/// The app on a fresh phone, started as stubs/Device starts it: the device's facts (its device.json)
/// with a new temporary data folder, MAUI Essentials, the test's thread as the app's UI thread,
/// MainApplication (-> MauiProgram), then MainActivity and its window on screen, with ApiSettings
/// pointed at the in-process server. One per test, in ServerCollection tests whose methods are
/// synchronous (the app's awaits continue on this thread only while Phone or Run pumps it):
/// <c>using var app = AppFixture.Start(server);</c>
/// </summary>
public sealed class AppFixture : IDisposable
{
    readonly SynchronizationContext previous = SynchronizationContext.Current;
    readonly UiThread ui;

    AppFixture(ServerFixture server, ClientEmployee loggedIn, Action<DeviceFacts> facts)
    {
        var device = JsonSerializer.Deserialize<DeviceFacts>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "device.json")));
        device.DataFolder = Directory.CreateTempSubdirectory("cyrodor-").FullName;
        facts?.Invoke(device);
        DeviceHost.Facts = device;
        DeviceEssentials.Install();
        ui = UiThread.Start();
        Phone = new Phone(ui);
        DeviceHost.Shown += OnShown;

        ActivityThread.StartApplication();
        server.Reset();
        if (loggedIn != null)
        {
            using (Services.GetRequiredService<IDbContextFactory<CyrodorReadContext>>().CreateDbContext())
            {
                // The read context creates the schema.
            }
            using var write = Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext();
            write.Add(loggedIn.Login());
            write.AddRange(Run(() => Services.GetRequiredService<ApiSystemConfigService>().GetForegroundServiceConfigAsync()));
            write.SaveChanges();
        }
        ActivityThread.StartActivity(Phone);
        Phone.Settle();
    }

    /// <summary>
    /// Starts the app; <paramref name="loggedIn"/> is stored first as the logged-in worker, with the
    /// server's foreground-service settings (as a login leaves them for the background services that
    /// MainActivity then starts); <paramref name="facts"/> changes the phone's facts before the start.
    /// </summary>
    public static AppFixture Start(ServerFixture server, ClientEmployee loggedIn = null, Action<DeviceFacts> facts = null) =>
        new(server, loggedIn, facts);

    /// <summary>
    /// The person at the phone: Command("type entry1 2"), Command("tap Log In"), Command("answer yes");
    /// each command lets the app come to rest. Alerts lists the open alerts.
    /// </summary>
    public Phone Phone { get; }

    /// <summary>
    /// What the phone showed outside the pages (DeviceHost.Shown): ("toast", text), ("notification",
    /// text), ("permission", names), ("link", address).
    /// </summary>
    public List<(string Kind, string Text)> Shown { get; } = new();

    public IServiceProvider Services => IPlatformApplication.Current!.Services;

    public PageFactory Pages => Services.GetRequiredService<PageFactory>();

    public ViewModelFactory ViewModels => Services.GetRequiredService<ViewModelFactory>();

    /// <summary>
    /// Maria Santos, the phone's owner in the server's seed (location 28), to store as the logged-in worker.
    /// </summary>
    public static readonly ClientEmployee Maria = new() { Id = 2, Name = "Maria Santos", LocationId = 28 };

    public CyrodorReadContext Read() => Services.GetRequiredService<IDbContextFactory<CyrodorReadContext>>().CreateDbContext();

    /// <summary>
    /// Stores rows in the app's database as they are.
    /// </summary>
    public void Store(params object[] rows)
    {
        using var write = Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext();
        write.AddRange(rows);
        write.SaveChanges();
    }

    /// <summary>
    /// Takes the photo, signs and taps the button on the heat-stress acknowledgement shown.
    /// </summary>
    public void Acknowledge(string button)
    {
        Phone.Command("photo Camera");
        Phone.Command("sign SignaturePad");
        Phone.Command("tap " + button);
    }

    public Window Window => Microsoft.Maui.Controls.Application.Current!.Windows[0];

    /// <summary>
    /// The page on top: the last modal page, else the top of the window's navigation stack.
    /// </summary>
    public Page Page => Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page!.Navigation.NavigationStack[^1];

    /// <summary>
    /// Runs the app's async code on its UI thread until it ends, and gives its result.
    /// </summary>
    public T Run<T>(Func<Task<T>> work)
    {
        var task = work();
        ui.RunUntil(() => task.IsCompleted);
        return task.GetAwaiter().GetResult();
    }

    public void Run(Func<Task> work) => Run(async () =>
    {
        await work();
        return true;
    });

    void OnShown(string kind, string text) => Shown.Add((kind, text));

    public void Dispose()
    {
        DeviceHost.Shown -= OnShown;
        SynchronizationContext.SetSynchronizationContext(previous);
        Directory.Delete(DeviceHost.Facts.DataFolder, true);
    }
}
