// Stand-in for Android.Locations, Android.Telephony and Android.Provider (Mono.Android): the system
// services answer from the device (DeviceHost.Facts); a registered location listener hears each move
// of the device (DeviceHost.LocationChanged) that takes it at least its minimum distance from the last
// position it heard, the first being where the device is when it registers.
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

        private readonly Dictionary<ILocationListener, Request> _listeners = new();

        private LocationManager() => DeviceHost.LocationChanged += OnDeviceMoved;

        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (_listeners)
            {
                _listeners[listener] = new Request(provider, minDistanceM);
            }

            // The first fix comes later, on the thread that asked (its looper)
            SynchronizationContext.Current?.Post(_ => OnDeviceMoved(), null);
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

            List<KeyValuePair<ILocationListener, Request>> listeners;
            lock (_listeners)
            {
                listeners = _listeners.Where(i => i.Value.Last is not { } last || DistanceM(last, latitude, longitude) >= i.Value.MinDistanceM).ToList();
                listeners.ForEach(i => i.Value.Last = new Location(i.Value.Provider) { Latitude = latitude, Longitude = longitude });
            }

            foreach (var (listener, request) in listeners)
            {
                listener.OnLocationChanged(request.Last);
            }
        }

        /// <summary>
        /// The great-circle distance in metres on a sphere of the Earth's mean radius.
        /// </summary>
        private static double DistanceM(Location from, double latitude, double longitude)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(latitude - from.Latitude) / 2), 2)
                + Math.Cos(Rad(from.Latitude)) * Math.Cos(Rad(latitude)) * Math.Pow(Math.Sin(Rad(longitude - from.Longitude) / 2), 2);
            return 2 * 6371009 * Math.Asin(Math.Sqrt(a));
        }

        private sealed class Request(string provider, float minDistanceM)
        {
            public string Provider { get; } = provider;

            public float MinDistanceM { get; } = minDistanceM;

            public Location Last { get; set; }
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
