// Stand-in for MAUI Essentials' Android implementation (DeviceInfo, VersionTracking, Geolocation,
// Connectivity, FileSystem, Browser, Launcher, MainThread). On plain net10.0 these have none; Install()
// hands this one to their own internal setters, and it answers from the phone (DeviceHost).
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Cyrodor.Stubs;

public class DeviceEssentials : IDeviceInfo, IVersionTracking, IGeolocation, IConnectivity, IFileSystem, IBrowser, ILauncher
{
    public static void Install()
    {
        var essentials = new DeviceEssentials();
        Set(typeof(DeviceInfo), "SetCurrent", essentials);
        Set(typeof(VersionTracking), "SetDefault", essentials);
        Set(typeof(Geolocation), "SetDefault", essentials);
        Set(typeof(Connectivity), "SetCurrent", essentials);
        Set(typeof(FileSystem), "SetCurrent", essentials);
        Set(typeof(Browser), "SetDefault", essentials);
        Set(typeof(Launcher), "SetDefault", essentials);
        Set(typeof(MainThread), "SetCustomImplementation", (Func<bool>)IsMainThread, (Action<Action>)BeginInvokeOnMainThread);
    }

    static void Set(Type essential, string setter, params object[] implementation) =>
        essential.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, implementation);

    static DeviceFacts Facts => DeviceHost.Facts;

    // MainThread: the app's UI thread is the dispatcher's; with none (no UI loop runs), the caller's.
    static bool IsMainThread() => Dispatcher.GetForCurrentThread() is not { IsDispatchRequired: true };

    static void BeginInvokeOnMainThread(Action action)
    {
        var dispatcher = Dispatcher.GetForCurrentThread();
        if (dispatcher == null)
        {
            action();
        }
        else
        {
            dispatcher.Dispatch(action);
        }
    }

    // DeviceInfo
    public string Model => Facts.Model;

    public string VersionString => Facts.OsVersion;

    public DevicePlatform Platform => DevicePlatform.Android;

    public DeviceIdiom Idiom => DeviceIdiom.Create(Facts.Idiom);

    // VersionTracking: the app only asks for the current version and build, so no history is kept.
    public void Track()
    {
    }

    public string CurrentVersion => Facts.AppVersion;

    public string CurrentBuild => Facts.AppBuild;

    // Geolocation: where the phone is, or null while it has no fix; without a location permission
    // the lookup fails as Android's does.
    public Task<Location> GetLastKnownLocationAsync() => Located();

    public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Located();

    static Task<Location> Located() =>
        Facts.GrantedPermissions.Any(i => i is "android.permission.ACCESS_FINE_LOCATION" or "android.permission.ACCESS_COARSE_LOCATION")
            ? Task.FromResult(Here())
            : Task.FromException<Location>(new PermissionException("LocationWhenInUse permission was not granted: Denied"));

    static Location Here() => Facts.Latitude is double latitude && Facts.Longitude is double longitude
        ? new Location(latitude, longitude, DateTimeOffset.Now)
        : null;

    // Connectivity
    public NetworkAccess NetworkAccess => Facts.NetworkOn ? NetworkAccess.Internet : NetworkAccess.None;

    // FileSystem
    public string AppDataDirectory => Directory.CreateDirectory(Facts.DataFolder).FullName;

    // Browser and Launcher: the phone opens the link.
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open(uri);

    public Task<bool> OpenAsync(Uri uri) => Open(uri);

    static Task<bool> Open(Uri uri)
    {
        DeviceHost.Show("link", uri.ToString());
        return Task.FromResult(true);
    }

    // The rest of these interfaces: the app never calls them.
    static NotSupportedException Unused() => new("the app does not use this");

    public string Manufacturer => throw Unused();
    public string Name => throw Unused();
    public Version Version => throw Unused();
    public DeviceType DeviceType => throw Unused();
    public bool IsFirstLaunchEver => throw Unused();
    public bool IsFirstLaunchForCurrentVersion => throw Unused();
    public bool IsFirstLaunchForCurrentBuild => throw Unused();
    public string PreviousVersion => throw Unused();
    public string PreviousBuild => throw Unused();
    public string FirstInstalledVersion => throw Unused();
    public string FirstInstalledBuild => throw Unused();
    public IReadOnlyList<string> VersionHistory => throw Unused();
    public IReadOnlyList<string> BuildHistory => throw Unused();
    public bool IsFirstLaunchForVersion(string version) => throw Unused();
    public bool IsFirstLaunchForBuild(string build) => throw Unused();
    public bool IsListeningForeground => throw Unused();
    public bool IsEnabled => throw Unused();
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => throw Unused();
    public void StopListeningForeground() => throw Unused();
    event EventHandler<GeolocationLocationChangedEventArgs> IGeolocation.LocationChanged { add => throw Unused(); remove => throw Unused(); }
    event EventHandler<GeolocationListeningFailedEventArgs> IGeolocation.ListeningFailed { add => throw Unused(); remove => throw Unused(); }
    public IEnumerable<ConnectionProfile> ConnectionProfiles => throw Unused();
    event EventHandler<ConnectivityChangedEventArgs> IConnectivity.ConnectivityChanged { add => throw Unused(); remove => throw Unused(); }
    public string CacheDirectory => throw Unused();
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw Unused();
    public Task<bool> AppPackageFileExistsAsync(string filename) => throw Unused();
    public Task<bool> CanOpenAsync(Uri uri) => throw Unused();
    public Task<bool> OpenAsync(OpenFileRequest request) => throw Unused();
    public Task<bool> TryOpenAsync(Uri uri) => throw Unused();
}
