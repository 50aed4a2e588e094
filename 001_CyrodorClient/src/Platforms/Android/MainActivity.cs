using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Platforms.Android.Services;
using Cyrodor.Domain.Models;
using Plugin.Firebase.CloudMessaging;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.EntityFrameworkCore;

namespace Cyrodor.Client.Platforms.Android;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
public class MainActivity : MauiAppCompatActivity
{
    private static readonly string[] RequiredPermissions =
    [
        Manifest.Permission.WriteExternalStorage,
        Manifest.Permission.Internet,
        Manifest.Permission.AccessFineLocation,
        Manifest.Permission.AccessCoarseLocation,
        Manifest.Permission.AccessBackgroundLocation,
        Manifest.Permission.ClearAppUserData,
        Manifest.Permission.ReadPhoneState,
        Manifest.Permission.ReadPhoneNumbers,
        Manifest.Permission.ForegroundService,
        Manifest.Permission.AccessNetworkState,
        Manifest.Permission.ManageExternalStorage,
        Manifest.Permission.Camera,
        Manifest.Permission.ForegroundServiceLocation,
        Manifest.Permission.ForegroundServiceSpecialUse,
        Manifest.Permission.PostNotifications
    ];

    private int _currentIndex;
    
    private bool HasLocationTrackingPermissions => 
        ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) ==
        Permission.Granted ||
        ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessCoarseLocation) ==
        Permission.Granted;
    
    private bool HasForegroundServicePermissions =>
        ContextCompat.CheckSelfPermission(this, Manifest.Permission.ForegroundService) ==
        Permission.Granted;
    
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        GetNextPermission();

        var loggedInEmployee = GetLoggedInEmployee().Result;
        if (loggedInEmployee == null)
        {
            base.OnCreate(savedInstanceState);
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
            return;
        }

        if (Build.VERSION.SdkInt >= BuildVersionCodes.O && HasForegroundServicePermissions)
        {
            // Start location tracking service and refresh service as Foreground Services for O+
            if (HasLocationTrackingPermissions)
            {
                StartForegroundService(CyrodorLocationTrackingService.Intent);
            }
            StartForegroundService(CyrodorLocationSubmissionService.Intent);
            StartForegroundService(CyrodorJobSubmissionService.Intent);
            StartForegroundService(HeatStressSubmissionService.Intent);
            StartForegroundService(AutomaticLogoutService.Intent);
        }
        else if (HasForegroundServicePermissions)
        {
            // Start background services for versions < O
            if (HasLocationTrackingPermissions)
            {
                StartService(CyrodorLocationTrackingService.Intent);
            }
            StartService(CyrodorLocationSubmissionService.Intent);
            StartService(CyrodorJobSubmissionService.Intent);
            StartService(HeatStressSubmissionService.Intent);
            StartService(AutomaticLogoutService.Intent);
        }
        
        HandleIntent(Intent);

        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            CreateNotificationChannel();
        }

        base.OnCreate(savedInstanceState);
        Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
    }

    private static void HandleIntent(Intent? intent)
    {
        FirebaseCloudMessagingImplementation.OnNewIntent(intent);
    }

    private void CreateNotificationChannel()
    {
        var channelId = $"{PackageName}-general";
        
        var notificationManager = (NotificationManager)GetSystemService(NotificationService)!;
        var channel = new NotificationChannel(channelId, "General", NotificationImportance.Default);
        
        notificationManager.CreateNotificationChannel(channel);
        FirebaseCloudMessagingImplementation.ChannelId = channelId;
    }
    
    private static async Task<Employee?> GetLoggedInEmployee()
    {
        var factory = Current.Instance?.Services?.GetService<IDbContextFactory<CyrodorReadContext>>();
        await using var db = await factory!.CreateDbContextAsync();
        return await db.CrewMembers
            .FirstOrDefaultAsync(i => i.IsLoggedIn);
    }

    public override void OnRequestPermissionsResult(int requestCode,
        string[] permissions, Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        GetNextPermission();
    }
    
    private void GetNextPermission()
    {
        while (_currentIndex != RequiredPermissions.Length)
        {
            if (ContextCompat.CheckSelfPermission(this, RequiredPermissions[_currentIndex]) !=
                Permission.Granted)
            {
                ActivityCompat.RequestPermissions(
                    this,
                    [RequiredPermissions[_currentIndex]],
                    ++_currentIndex);
                break;
            }
            _currentIndex++;
        }
    }
}
