// Stand-in for Android.OS, Android.Runtime, Android.Views and Android.Manifest (Mono.Android): the
// build facts answer from the device (DeviceHost.Facts), the rest are the types and constants the
// app names.
using Cyrodor.Stubs;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string Camera = "android.permission.CAMERA";
            public const string ClearAppUserData = "android.permission.CLEAR_APP_USER_DATA";
            public const string ForegroundService = "android.permission.FOREGROUND_SERVICE";
            public const string ForegroundServiceLocation = "android.permission.FOREGROUND_SERVICE_LOCATION";
            public const string ForegroundServiceSpecialUse = "android.permission.FOREGROUND_SERVICE_SPECIAL_USE";
            public const string Internet = "android.permission.INTERNET";
            public const string ManageExternalStorage = "android.permission.MANAGE_EXTERNAL_STORAGE";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadPhoneNumbers = "android.permission.READ_PHONE_NUMBERS";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)DeviceHost.Facts.SdkInt;

            public static string Release => DeviceHost.Facts.OsVersion;
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        UpsideDownCake = 34
    }

    public class Bundle
    {
    }

    public interface IBinder
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }
}

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        AdjustResize = 16
    }
}
