// Stand-in for MAUI Essentials' Android Platform (Init, AppContext) and Permissions.CheckStatusAsync:
// on net10.0 these exist but are empty or throw, so this file is compiled into the app's own assembly
// (Cyrodor.Client.csproj), where its types win over the imported ones. A permission's status comes from
// the Android stand-in (the device's granted permissions).
#pragma warning disable CS0436 // this file stands in for the imported types of the same names
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content;

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        public static Context AppContext => Android.App.Application.Context;

        /// <summary>
        /// On Android this hands the activity to Essentials; here the device installs the Essentials
        /// itself, so nothing is left to do.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(new TPermission().RequiredPermissions.All(i =>
                ContextCompat.CheckSelfPermission(Platform.AppContext, i) == Permission.Granted)
                ? PermissionStatus.Granted
                : PermissionStatus.Denied);

        public abstract class BasePermission
        {
            public abstract string[] RequiredPermissions { get; }
        }

        public class Phone : BasePermission
        {
            public override string[] RequiredPermissions => [Manifest.Permission.ReadPhoneState];
        }

        public class LocationWhenInUse : BasePermission
        {
            public override string[] RequiredPermissions => [Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation];
        }

        public class LocationAlways : BasePermission
        {
            public override string[] RequiredPermissions =>
                [Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessBackgroundLocation];
        }
    }
}
