/*
 * Starts the app's background services from a single entry point exposed through
 * IForegroundServiceHandler. It picks the start call by Android version: StartForegroundService on
 * API 26 and later, plain StartService below that. The location tracking service starts only when
 * a location permission is granted. The four submission and logout services start whenever the
 * foreground-service permission check passes. Permission checks and starts all go through the
 * application context rather than this instance.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content;
using CommunityToolkit.Maui.Views;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;
using CommunityToolkit.Maui.Core;

namespace Cyrodor.Client.Platforms.Android.Services;

public class ForegroundServiceHandler : Service, IForegroundServiceHandler
{
    /// <summary>
    /// True when either fine or coarse location is granted, so coarse-only access still counts as
    /// permission to track.
    /// </summary>
    private static bool HasLocationTrackingPermissions
    {
        get => ContextCompat.CheckSelfPermission(global::Android.App.Application.Context, global::Android.Manifest.Permission.AccessFineLocation) == Permission.Granted
               || ContextCompat.CheckSelfPermission(global::Android.App.Application.Context, global::Android.Manifest.Permission.AccessCoarseLocation) == Permission.Granted;
    }
    
    private static bool HasForegroundServicePermissions
    {
#pragma warning disable CA1416
        // The permission exists from Android 9 (API 28); before that no service needs it.
        get => !OperatingSystem.IsAndroidVersionAtLeast(28)
               || ContextCompat.CheckSelfPermission(global::Android.App.Application.Context, global::Android.Manifest.Permission.ForegroundService) == Permission.Granted;
#pragma warning restore CA1416
    }
    /// <summary>
    /// Nothing starts when the device is on API 28 or later and FOREGROUND_SERVICE is not granted,
    /// because that fails both branch conditions. Calling it twice sends each start intent again to
    /// services that may already be running.
    /// </summary>
    public void StartForegroundServices()
    {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.O && HasForegroundServicePermissions)
        {
            // Only the tracking service depends on location permission; the submission and logout
            // services below still start without it.
            if (HasLocationTrackingPermissions)
            {
                var locationServiceIntent = new Intent(global::Android.App.Application.Context, typeof(CyrodorLocationTrackingService));
#pragma warning disable CA1416
                // Android requires a service started this way to call StartForeground within a
                // short time limit, or the system stops it.
                global::Android.App.Application.Context.StartForegroundService(locationServiceIntent);
#pragma warning restore CA1416
            }

            var locationSubmissionServiceIntent = new Intent(global::Android.App.Application.Context, typeof(CyrodorLocationSubmissionService));
#pragma warning disable CA1416
            global::Android.App.Application.Context.StartForegroundService(locationSubmissionServiceIntent);
#pragma warning restore CA1416
            
            var jobSubmissionServiceIntent = new Intent(global::Android.App.Application.Context, typeof(CyrodorJobSubmissionService));
#pragma warning disable CA1416
            global::Android.App.Application.Context.StartForegroundService(jobSubmissionServiceIntent);
#pragma warning restore CA1416
            
            var heatStressSubmissionServiceIntent = new Intent(global::Android.App.Application.Context, typeof(HeatStressSubmissionService));
#pragma warning disable CA1416
            global::Android.App.Application.Context.StartForegroundService(heatStressSubmissionServiceIntent);
#pragma warning restore CA1416
            
            var automaticLogoutServiceIntent = new Intent(global::Android.App.Application.Context, typeof(AutomaticLogoutService));
#pragma warning disable CA1416
            global::Android.App.Application.Context.StartForegroundService(automaticLogoutServiceIntent);
#pragma warning restore CA1416
        }
        else if (HasForegroundServicePermissions)
        {
            // This branch runs only below API 26. There HasForegroundServicePermissions always
            // returns true, since the version is under 28, so every such device uses plain
            // StartService.
            if (HasLocationTrackingPermissions)
            {
                var locationServiceIntent = new Intent(global::Android.App.Application.Context, typeof(CyrodorLocationTrackingService));
                global::Android.App.Application.Context.StartService(locationServiceIntent);
            }

            var locationSubmissionServiceIntent = new Intent(global::Android.App.Application.Context, typeof(CyrodorLocationSubmissionService));
            global::Android.App.Application.Context.StartService(locationSubmissionServiceIntent);
            
            var jobSubmissionServiceIntent = new Intent(global::Android.App.Application.Context, typeof(CyrodorJobSubmissionService));
            global::Android.App.Application.Context.StartService(jobSubmissionServiceIntent);
            
            var heatStressSubmissionServiceIntent = new Intent(global::Android.App.Application.Context, typeof(HeatStressSubmissionService));
            global::Android.App.Application.Context.StartService(heatStressSubmissionServiceIntent);
            
            var automaticLogoutServiceIntent = new Intent(global::Android.App.Application.Context, typeof(AutomaticLogoutService));
            global::Android.App.Application.Context.StartService(automaticLogoutServiceIntent);
        }
    }
    /// <summary>
    /// Returning null makes the service unbindable, so clients calling BindService get no binder
    /// and it can only be started.
    /// </summary>
    public override IBinder OnBind(Intent intent)
    {
        return null;
    }
}
