using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Hosting;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using Microsoft.Extensions.Logging;

namespace Cyrodor.Client.Platforms.Android.Services;

#pragma warning disable CA1422 // Validate platform compatibility
[Service(ForegroundServiceType = global::Android.Content.PM.ForegroundService.TypeLocation)]
public class CyrodorLocationTrackingService : Service, ILocationListener
{
    // Build the intent that is used to start this service
    public static readonly Intent Intent = new Intent(global::Android.App.Application.Context, typeof(CyrodorLocationTrackingService));

    private static bool _timerRunning;

    private bool _destroyed;

    private static LocationManager LocationManager { get => global::Android.App.Application.Context.GetSystemService(LocationService) as LocationManager; }

    // Send a save location tracking after the application changes location
    public void OnLocationChanged(global::Android.Locations.Location location)
    {
        SaveLocationTrackingData(location.Latitude, location.Longitude);
    }

    public void OnProviderDisabled(string provider)
    {
    }

    public void OnProviderEnabled(string provider)
    {
    }

    public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
    {
    }

    // Register the notification channel and run the service in the foreground
    public override void OnCreate()
    {
        base.OnCreate();

        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            CreateChannel(); 
            StartForeground(NotificationCreator.GetNotificationId(), NotificationCreator.GetNotification(this));
        }
    }

    // Every time the service is started this code will begin tracking the user's location, without
    // blocking the main thread that the start command comes on
    public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
    {
        _ = BeginTrackingLocationData();

        // Prevents the service being destroyed
        return StartCommandResult.Sticky;
    }

    private async Task BeginTrackingLocationData() 
    {
        await using var context = await (Current.Instance?.Services?.GetService<IDbContextFactory<CyrodorReadContext>>()).CreateDbContextAsync();

        var loggedInUser = await context.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);

        // One timer for the whole process, however often the service is started
        if (loggedInUser != null && !_timerRunning)
        {
            var systemConfigRequestInterval = await context.SystemConfig.FirstAsync(i => i.Name.Equals("LocationRequestInterval"));
            var systemConfigRequestDistance = await context.SystemConfig.FirstAsync(i => i.Name.Equals("LocationRequestDistance"));

            var requestInterval = Convert.ToInt32(systemConfigRequestInterval?.Value);
            var requestDistance = Convert.ToInt32(systemConfigRequestDistance?.Value);

            LocationManager.RequestLocationUpdates(LocationManager.GpsProvider, requestInterval, requestDistance, this);

            _timerRunning = true;
            // If the user doesn't move positions the OnLocationChanged() will not be called, so user location needs to be saved periodually 
            // until this service is destroyed
            Microsoft.Maui.Controls.Device.StartTimer(TimeSpan.FromMilliseconds(requestInterval), () =>
                {
                    if (_destroyed) return false;
                    SaveLocationTrackingData();
                    return true;
                }
            );
        }
    }

    private static async Task SaveLocationTrackingData(double? latitude = null, double? longitude = null) 
    {
        if (latitude == null || longitude == null)
        {
            var location = await Geolocation.GetLastKnownLocationAsync();

            if (location == null) 
            {
                return;
            }

            latitude = location.Latitude;
            longitude = location.Longitude;
        }

        await using var contextRead = await (Current.Instance?.Services.GetService<IDbContextFactory<CyrodorReadContext>>()).CreateDbContextAsync();
        var contextWriteFactory = Current.Instance?.Services.GetService<IDbContextFactory<CyrodorWriteContext>>();

        await using var contextWrite = await contextWriteFactory.CreateDbContextAsync();

        var loggedInUser = await contextRead.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);

        if (loggedInUser != null) 
        {
            var jobDetails = await contextRead.Jobs.FirstOrDefaultAsync(i => i.EmployeeId == loggedInUser.Id && (i.Status == JobStatus.Paused || i.Status == JobStatus.Active));

            var locationTracking = new ClientLocationTracking()
            {
                EmployeeId = loggedInUser.Id,
                Latitude = latitude,
                Longitude = longitude,
                DateStamp = DateTime.Now,
                StartTime = jobDetails?.StartTime,
                EndTime = jobDetails?.EndTime,
                WorkOrderId = jobDetails?.WorkOrderId
            };

            await contextWrite.AddAsync(locationTracking);
            await contextWrite.SaveChangesAsync();
        }
    }

    public override IBinder OnBind(Intent intent)
    {
        // Return null because this is an unbound service
        return null;
    }

    public override void OnDestroy()
    {
        LocationManager.RemoveUpdates(this);
        // Its timer ends, and the next start of the service tracks again
        _destroyed = true;
        _timerRunning = false;
        base.OnDestroy();
    }

    private void CreateChannel()
    {
        var notificationChannel = new NotificationChannel(NotificationCreator.GetChannelId(), "CYRODOR Data Channel", NotificationImportance.Default)!;

        (GetSystemService(NotificationService) as NotificationManager)?.CreateNotificationChannel(notificationChannel);
    }
}
#pragma warning restore CA1422 // Validate platform compatibility
