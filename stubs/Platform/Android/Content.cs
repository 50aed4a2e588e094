// Stand-in for Android.Content and Android.Content.PM (Mono.Android): the context every component
// is, intents, and the package-manager enums. Starting a service does what Android does: the first
// start creates the service and calls OnCreate, every start then calls OnStartCommand.
using Android.App;
using Android.Locations;
using Android.Telephony;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string TelephonyService = "phone";

        private static readonly Dictionary<Type, Service> RunningServices = new();
        private static int _lastStartId;

        /// <summary>
        /// The app's package, named after the assembly of the running application class.
        /// </summary>
        public string PackageName => Android.App.Application.Context.GetType().Assembly.GetName().Name!.ToLowerInvariant();

        public ContentResolver ContentResolver { get; } = new();

        public object GetSystemService(string name) => name switch
        {
            NotificationService => NotificationManager.Default,
            LocationService => LocationManager.Default,
            TelephonyService => TelephonyManager.Default,
            _ => null
        };

        public void StartService(Intent service)
        {
            Service running;
            bool created;
            lock (RunningServices)
            {
                created = !RunningServices.TryGetValue(service.ComponentType, out running);
                if (created)
                {
                    running = (Service)Activator.CreateInstance(service.ComponentType)!;
                    RunningServices[service.ComponentType] = running;
                }
            }

            if (created)
            {
                running.OnCreate();
            }

            running.OnStartCommand(service, 0, Interlocked.Increment(ref _lastStartId));
        }

        public void StartForegroundService(Intent service) => StartService(service);
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type) => ComponentType = type;

        internal Type ComponentType { get; }
    }

    public class ContentResolver
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ForegroundService
    {
        TypeLocation = 8,
        TypeSpecialUse = 1073741824
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048
    }
}
