using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Platforms.Android.Services;

[Service(ForegroundServiceType = ForegroundService.TypeSpecialUse)]
public class AutomaticLogoutService : global::Android.App.Service
{
    public static readonly Intent Intent = new(global::Android.App.Application.Context, typeof(AutomaticLogoutService));
    
    private static readonly TimeSpan LogoutThreshold = TimeSpan.FromHours(6);
    
    private static bool _timerRunning;
    
    public override IBinder? OnBind(Intent? intent) => null;

    public override void OnCreate()
    {
        base.OnCreate();
        if (Build.VERSION.SdkInt < BuildVersionCodes.O)
        {
            return;
        }
        
        CreateChannel();
        
        StartForeground(NotificationCreator.GetNotificationId(), NotificationCreator.GetNotification(this));
    }

    public override StartCommandResult OnStartCommand(Intent? intent, [GeneratedEnum] StartCommandFlags flags,
        int startId)
    {
        StartLogoutCheckTimer();
        return StartCommandResult.Sticky;
    }

    private static void StartLogoutCheckTimer()
    {
        // Just in case this gets called again somehow
        if (_timerRunning)
        {
            return;
        }
        _timerRunning = true;
        
        // Run checks every 30 mins
        Device.StartTimer(TimeSpan.FromMinutes(30), () =>
        {
            CheckLogoutTimer();
            return true;
        });
    }
    
    private static async Task CheckLogoutTimer()
    {
        var readFactory = Current.Instance?.Services?.GetService<IDbContextFactory<CyrodorReadContext>>();
        var writeFactory = Current.Instance?.Services?.GetService<IDbContextFactory<CyrodorWriteContext>>();
        await using var readContext = await readFactory!.CreateDbContextAsync();
        await using var writeContext = await writeFactory!.CreateDbContextAsync();
        var employee = await readContext.CrewMembers
            .FirstOrDefaultAsync(i => i.IsLoggedIn);
        var settings = await readContext.UserSettings
            .FirstOrDefaultAsync();
        if (employee is
            {
                JobState: EmployeeState.OffJob,
            })
        {
            // Get last working time from settings
            var lastJobEndTime = settings?.LastJobEndTime;
            if (lastJobEndTime != null &&
                DateTime.Now - lastJobEndTime.Value >= LogoutThreshold)
            {
                // Log the employee out
                employee = employee.Logout();
                writeContext.Update(employee);
                await writeContext.SaveChangesAsync();
                
                // Send logout command to client
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send<object>(new object(), "ForceLogout");
                });
            }
        }
    }
    
    private void CreateChannel()
    {
        var channel = new NotificationChannel(
            NotificationCreator.GetChannelId(),
            "CYRODOR Data Channel", 
            NotificationImportance.Default);
        
        (GetSystemService(NotificationService) as NotificationManager)?.CreateNotificationChannel(channel);
    }
}
