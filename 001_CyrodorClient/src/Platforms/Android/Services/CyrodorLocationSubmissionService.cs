using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Models;
using System.Text.Json;
using Context = Android.Content.Context;
using Microsoft.Extensions.DependencyInjection;

namespace Cyrodor.Client.Platforms.Android.Services;

[Service(ForegroundServiceType = ForegroundService.TypeLocation)]
public class CyrodorLocationSubmissionService : global::Android.App.Service
{
    public static readonly Intent Intent = new Intent(global::Android.App.Application.Context, typeof(CyrodorLocationSubmissionService));

    private static bool _timerRunning;

    /// <inheritdoc />
    public override IBinder? OnBind(Intent? intent) => null;

    /// <inheritdoc />
    public override void OnCreate()
    {
        base.OnCreate();
        if (Build.VERSION.SdkInt < BuildVersionCodes.O) return;

        CreateChannel();
        if (Build.VERSION.SdkInt < BuildVersionCodes.UpsideDownCake) StartForeground(NotificationCreator.GetNotificationId(), NotificationCreator.GetNotification(this));
        else StartForeground(NotificationCreator.GetNotificationId(), NotificationCreator.GetNotification(this), ForegroundService.TypeLocation);
    }

    /// <inheritdoc />
    [return: global::Android.Runtime.GeneratedEnum]
    public override StartCommandResult OnStartCommand(Intent? intent, [global::Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId)
    {
        _ = StartSubmissionTimer();
        return StartCommandResult.Sticky;
    }

    private static async Task StartSubmissionTimer()
    {
        var context = await Current.Instance?.Services.GetService<IDbContextFactory<CyrodorReadContext>>()?.CreateDbContextAsync()!;
        try
        {
            var crewMember = await context.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);
            // One timer for the whole process, however often the service is started
            if (crewMember != null && !_timerRunning)
            {
                var submitInterval = await context.SystemConfig!.FirstAsync(i => i.Name.Equals("LocationSubmitInterval"));
                _timerRunning = true;
                Microsoft.Maui.Controls.Device.StartTimer(TimeSpan.FromMinutes(Convert.ToInt32(submitInterval.Value)), () =>
                {
                    _ = SubmitLocationData();
                    return true;
                });
            }
        }
        finally
        {
            if(context != null) await context.DisposeAsync();
        }
    }
    
    private static async Task SubmitLocationData()
    {
        var context = await Current.Instance?.Services.GetService<IDbContextFactory<CyrodorReadContext>>()?.CreateDbContextAsync()!;
        var writeContextFactory = (Current.Instance?.Services.GetService<IDbContextFactory<CyrodorWriteContext>>())!;
        List<ClientLocationTracking> locationData = new List<ClientLocationTracking>();
        ApiLocationTrackingService apiLocationTrackingService = new();

        try
        {
            locationData = await context!.LocationTrackingData!
                .Where(i => i.IsSubmittedToServer == false && i.SubmissionFailCount < 5).ToListAsync();
        }
        catch (Exception e)
        {
            return;
        }
        
        if (locationData.Any())
        {
            
            int batchSize = 100;
            int totalRecords = locationData.Count;

            // Process data in batches
            for (int i = 0; i < totalRecords; i += batchSize)
            {
                // Create a batch of up to 100 records
                var batch = locationData.Skip(i).Take(batchSize).ToList();

                bool success = await apiLocationTrackingService.SendLocationDataToServer(batch);

                if (success)
                {
                    // Update the database context for each record in the batch
                    var updateContext = await writeContextFactory.CreateDbContextAsync();
                    try
                    {
                        foreach (var cacheItem in batch)
                        {
                            var item = await updateContext.LocationTrackingData!.FirstOrDefaultAsync(i =>
                                i.Id == cacheItem.Id);
                            if (item != null)
                            {
                                item.IsSubmittedToServer = true;
                                updateContext.LocationTrackingData!.Update(item);
                            }
                        }

                        // Save changes for the entire batch
                        await updateContext.SaveChangesAsync();
                    }
                    catch (Exception e)
                    {
                        // Handle exceptions
                        Console.WriteLine(e);
                    }
                    finally
                    {
                        // Dispose of the context after processing the batch
                        await updateContext.DisposeAsync();
                    }
                }
                else
                {
                    // Handle submission failure for the batch
                    foreach (var item in batch)
                    {
                        var duplicateEntry = await apiLocationTrackingService.GetDuplicateEntry(item.Id);
                        
                        if (duplicateEntry != null)
                        {
                            var localEntry = locationData.FirstOrDefault(i =>
                                i.EmployeeId == duplicateEntry.EmpId == true
                                && i.DateStamp == duplicateEntry.Timestamp == true
                                && Math.Abs((double)(i.Latitude - duplicateEntry.Latitude)) < 0.000001
                                && Math.Abs((double)(i.Longitude - duplicateEntry.Longitude)) < 0.000001);

                            if (localEntry != null)
                            {
                                var updateContext = await writeContextFactory.CreateDbContextAsync();
                                try
                                {
                                    var failedItem = updateContext.LocationTrackingData!.FirstOrDefault(i => i.Id == item.Id);
                                    if (failedItem != null)
                                    {
                                        updateContext.LocationTrackingData!.Remove(failedItem);
                                        await updateContext.SaveChangesAsync();
                                    }
                                }
                                catch (Exception e)
                                {
                                }
                                finally
                                {
                                    await updateContext.DisposeAsync();
                                }
                            }
                        }
                    }
                }
            }
        }

        await context!.DisposeAsync();
    }

    private void CreateChannel()
    {
        var channel = new NotificationChannel(NotificationCreator.GetChannelId(), "CYRODOR Data Channel", NotificationImportance.Default);
        var manager = GetSystemService(Context.NotificationService) as NotificationManager;
        manager?.CreateNotificationChannel(channel);
    }
}
