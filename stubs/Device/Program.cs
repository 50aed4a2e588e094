// Stand-in for the phone and its OS: it reads the phone's facts (device.json beside the program), gives
// MAUI Essentials the phone's implementation, makes this thread the app's UI thread, starts the app as
// Android would, and then lets a person use it (Phone).
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Runtime;
using Cyrodor.Client.Platforms.Android;
using Cyrodor.Stubs;
using Microsoft.Maui;

var facts = JsonSerializer.Deserialize<DeviceFacts>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "device.json")));
facts.DataFolder = Path.GetFullPath(facts.DataFolder, AppContext.BaseDirectory);
DeviceHost.Facts = facts;
DeviceEssentials.Install();

var ui = UiThread.Start();
var phone = new Phone(ui);
ActivityThread.StartApplication();
ActivityThread.StartActivity(phone);
phone.Run(Console.In);

namespace Cyrodor.Stubs
{
    /// <summary>
    /// Stand-in for Android's ActivityThread, which starts the app: first the application class (MainApplication, which builds the app
    /// through MauiProgram), then the launcher activity (MainActivity), whose window comes on screen.
    /// </summary>
    public static class ActivityThread
    {
        public static void StartApplication() => new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();

        public static void StartActivity(Phone phone)
        {
            var activity = new MainActivity { Intent = new Intent(Android.App.Application.Context, typeof(MainActivity)) };
            new Instrumentation().CallActivityOnCreate(activity, null);
            PlatformLayer.Show(Microsoft.Maui.Controls.Application.Current!.Windows[0], IPlatformApplication.Current!.Services, phone.Alert, phone.Quit);
        }
    }
}
