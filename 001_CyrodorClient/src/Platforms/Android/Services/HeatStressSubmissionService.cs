using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Cyrodor.Client.Data.Contexts;

namespace Cyrodor.Client.Platforms.Android.Services;

[Service(ForegroundServiceType = global::Android.Content.PM.ForegroundService.TypeSpecialUse)]
public class HeatStressSubmissionService : Service
{
    public static readonly Intent Intent = new(global::Android.App.Application.Context, typeof(HeatStressSubmissionService));

    private static bool _timerRunning;

    public override IBinder? OnBind(Intent? intent)
    {
        return null;
    }

    public override void OnCreate()
    {
        base.OnCreate();

        if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            return;

        CreateChannel();
        // Android will crash if this is not called within 5 seconds of the service being created
        StartForeground(NotificationCreator.GetNotificationId(), NotificationCreator.GetNotification(this));
    }

    [return: GeneratedEnum]
    public override StartCommandResult OnStartCommand(Intent? intent, [GeneratedEnum] StartCommandFlags flags,
        int startId)
    {
        StartSubmissionTimer();

        return StartCommandResult.Sticky;
    }

    private static async Task StartSubmissionTimer()
    {
        try
        {
            var readFactory = Current.Instance?.Services.GetService<IDbContextFactory<CyrodorReadContext>>();
            await using var read = await readFactory!.CreateDbContextAsync();
            var hasCrew = await read.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn) != null;
            // One timer for the whole process, however often the service is started
            if (hasCrew && !_timerRunning)
            {
                var config = await read.SystemConfig.FirstAsync(i => i.Name.Equals("JobSubmitInterval"));
                _timerRunning = true;
                Device.StartTimer(TimeSpan.FromMinutes(Convert.ToInt32(config.Value)),
                    () =>
                    {
                        SubmitHeatStressData();
                        return true;
                    });
            }
        }
        catch (Exception e)
        {
            // Exception is thrown if dbContextFactory is not resolved by service provider
        }
    }

    private static async Task SubmitHeatStressData()
    {
        var readFactory = Current.Instance?.Services.GetService<IDbContextFactory<CyrodorReadContext>>();
        var writeFactory = Current.Instance?.Services.GetService<IDbContextFactory<CyrodorWriteContext>>();
        var heatApi = Current.Instance?.Services.GetService<Data.ApiServices.ApiHeatStressAcknowledgementService>();
        var telemetryData = Current.Instance?.Services.GetService<Data.Dtos.ITelemetryData>();

        await using var read = await readFactory!.CreateDbContextAsync();
        await using var write = await writeFactory!.CreateDbContextAsync();

        var records = await read.HeatStressAcknowledgements.ToListAsync();
        if (records.Count != 0)
        {
            var empIds = records.Select(i => i.EmployeeId).ToList();
            var employees = await read.CrewMembers.Where(i => empIds.Contains(i.Id)).ToListAsync();
            var updatedEmployees = new List<Data.Models.ClientEmployee>();
            employees.ForEach(emp =>
            {
                updatedEmployees.Add(emp with
                {
                    LastHeatStressAcknowledgement = DateTime.Now
                });
            });

            try
            {
                try
                {
                    await heatApi?.CreateHeatStressAcknowledgements(
                        records.Select(i => i with { Id = 0 }).ToList())!;
                    write.UpdateRange(updatedEmployees);
                    write.RemoveRange(records);
                    if (telemetryData != null)
                        telemetryData.HasLocalHeatStressAck = "False - Automatically Submitted Successfully";
                }
                catch (Exception)
                {
                    records.ForEach(ack =>
                    {
                        ack = ack with { Status = Domain.Enums.HeatStressStatus.Unsubmitted };
                        write.Update(ack);
                    });
                    if (telemetryData != null)
                        telemetryData.HasLocalHeatStressAck = "True - Failed to Submit Automatically";
                }
            }
            finally
            {
                await write.SaveChangesAsync();
            }
        }
    }


    private void CreateChannel()
    {
        var serviceChannel = new NotificationChannel(NotificationCreator.GetChannelId(), "CYRODOR Data Channel",
            NotificationImportance.Default);

        var manager = GetSystemService(NotificationService) as NotificationManager;
        manager?.CreateNotificationChannel(serviceChannel);
    }
}
