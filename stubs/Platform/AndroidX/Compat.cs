// Stand-in for AndroidX.Core (Xamarin.AndroidX.Core): permission checks answer from the device's
// granted permissions (DeviceHost.Facts); a permission request is shown on the device and answered,
// as the user of this device answers it, from the same facts: later, on the UI thread, through the
// activity's OnRequestPermissionsResult, as Android does.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Cyrodor.Stubs;
using Microsoft.Maui.Dispatching;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            DeviceHost.Facts.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            DeviceHost.Show("permission", string.Join(", ", permissions));
            Dispatcher.GetForCurrentThread()!.Dispatch(() => activity.OnRequestPermissionsResult(requestCode, permissions,
                permissions.Select(i => Content.ContextCompat.CheckSelfPermission(activity, i)).ToArray()));
        }
    }
}
