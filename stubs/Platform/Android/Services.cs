// Stand-in for Android.Locations, Android.Telephony and Android.Provider (Mono.Android): the system
// services answer from the device (DeviceHost.Facts); a registered location listener hears every move
// of the device (DeviceHost.LocationChanged).
using Android.Content;
using Android.OS;
using Cyrodor.Stubs;

namespace Android.Locations
{
    public class Location(string provider)
    {
        public string Provider { get; } = provider;

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Default = new();

        private readonly Dictionary<ILocationListener, string> _listeners = new();

        private LocationManager() => DeviceHost.LocationChanged += OnDeviceMoved;

        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (_listeners)
            {
                _listeners[listener] = provider;
            }
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_listeners)
            {
                _listeners.Remove(listener);
            }
        }

        private void OnDeviceMoved()
        {
            if (DeviceHost.Facts.Latitude is not { } latitude || DeviceHost.Facts.Longitude is not { } longitude)
            {
                return;
            }

            List<KeyValuePair<ILocationListener, string>> listeners;
            lock (_listeners)
            {
                listeners = _listeners.ToList();
            }

            foreach (var (listener, provider) in listeners)
            {
                listener.OnLocationChanged(new Location(provider) { Latitude = latitude, Longitude = longitude });
            }
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager
    {
        internal static readonly TelephonyManager Default = new();

        /// <summary>
        /// The device's line number; like Android, refused without a phone permission.
        /// </summary>
        public string Line1Number =>
            DeviceHost.Facts.GrantedPermissions.Contains(Manifest.Permission.ReadPhoneNumbers)
            || DeviceHost.Facts.GrantedPermissions.Contains(Manifest.Permission.ReadPhoneState)
                ? DeviceHost.Facts.LineNumber
                : throw new System.Security.SecurityException("getLine1Number: the app holds no phone permission");
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name) =>
                name == AndroidId ? DeviceHost.Facts.AndroidId : null;
        }
    }
}
