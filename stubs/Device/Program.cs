// Stand-in for the phone and its OS: it reads the phone's facts (device.json beside the program), gives
// MAUI Essentials the phone's implementation, makes this thread the app's UI thread, starts the app as
// Android would, and then lets a person use it (Phone).
using System.Text.Json;
using Cyrodor.Stubs;

var facts = JsonSerializer.Deserialize<DeviceFacts>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "device.json")));
facts.DataFolder = Path.GetFullPath(facts.DataFolder, AppContext.BaseDirectory);
DeviceHost.Facts = facts;
DeviceEssentials.Install();

var ui = UiThread.Start();
var phone = new Phone(ui);
Launch(phone);
phone.Run(Console.In);

// LAUNCH, as Android starts the app. To fill in once the client builds (this project then references
// 001_CyrodorClient):
// 1. create MainApplication and call its OnCreate(): the MauiApplication stand-in builds the app through
//    CreateMauiApp() (MauiProgram.CreateMauiApp()), which makes the App and IPlatformApplication.Current;
// 2. create MainActivity and call its protected OnCreate(null) as Android's activity thread does: its
//    MauiAppCompatActivity stand-in has the App create its window (IApplication.CreateWindow); the Android
//    stand-ins answer its permission requests from DeviceHost.Facts.GrantedPermissions and create and run
//    the services it starts, on this thread;
// 3. show the window: PlatformLayer.Show(Application.Current.Windows[0],
//    IPlatformApplication.Current.Services, phone.Alert, phone.Quit).
static void Launch(Phone phone)
{
    Console.WriteLine("(the app is not installed on this phone yet)");
}
