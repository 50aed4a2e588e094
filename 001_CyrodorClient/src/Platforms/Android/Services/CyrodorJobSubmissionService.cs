/*
 * Runs an Android foreground service that periodically sends job and material records to an API.
 * On creation (Android 8.0 / API 26 and later) it registers a notification channel and shows a
 * foreground notification. Each start command sets up a timer if a crew member is logged in and no
 * timer exists yet, using the JobSubmitInterval config value as minutes. Each tick reads jobs and
 * materials, sends them as one transaction, and marks as submitted the jobs that the response
 * returns with an end time.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Platforms.Android.Services;

[Service(ForegroundServiceType = ForegroundService.TypeSpecialUse)]
public class CyrodorJobSubmissionService : Service
{
    public static readonly Intent Intent = new(global::Android.App.Application.Context, typeof(CyrodorJobSubmissionService));

    /// <summary>
    /// Process-wide flag that is set once the timer is scheduled and never cleared here, so later
    /// starts add no second timer.
    /// </summary>
    private static bool _timerRunning;

    public override IBinder? OnBind(Intent? intent)
    {
        return null;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        // Notification channels only exist from API 26, so older versions skip the foreground
        // setup.
        if (!OperatingSystem.IsAndroidVersionAtLeast(26))
        {
            return;
        }

        CreateChannel();
        // The channel must exist before the notification that uses it is posted.
        StartForeground(NotificationCreator.GetNotificationId(), NotificationCreator.GetNotification(this));
    }

    public override StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId)
    {
        StartSubmissionTimer();
        // Sticky lets the system recreate the service and call this again, and the flag above
        // keeps the timer single.
        return StartCommandResult.Sticky;
    }

    private static async Task StartSubmissionTimer()
    {
        try
        {
            await using var readContext = await Current.Instance.Services.GetService<IDbContextFactory<CyrodorReadContext>>()!
                .CreateDbContextAsync();
            var user = await readContext.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);

            // One timer for the whole process, however often the service is started
            if (user != null && !_timerRunning)
            {
                // FirstAsync throws if the row is missing, which ends in the catch with no timer.
                // The value is read as whole minutes, so "15" gives a 15-minute period.
                var config = await readContext.SystemConfig.FirstAsync(i => i.Name.Equals("JobSubmitInterval"));

                _timerRunning = true;
                Microsoft.Maui.Controls.Device.StartTimer(
                    TimeSpan.FromMinutes(Convert.ToInt32(config.Value)),
                    () =>
                    {
                        SubmitJobData();
                        // Returning true keeps the timer repeating.
                        return true;
                    });
            }
        }
        catch (Exception e)
        {
            CyrodorExceptionHandler.Error(e);
        }
    }

    private static async Task SubmitJobData()
    {
        await using var writeContext = await Current.Instance.Services.GetService<IDbContextFactory<CyrodorWriteContext>>()!
            .CreateDbContextAsync();
        await using var readContext = await Current.Instance.Services.GetService<IDbContextFactory<CyrodorReadContext>>()!
            .CreateDbContextAsync();
        var jobSubmissionService = Current.Instance.Services.GetService<ApiJobSubmissionService>()!;

        try
        {
            // Jobs whose last submission failed are included whatever their status, so they are
            // retried on each tick.
            var jobs = await readContext.Jobs
                .Where(i => i.Status == JobStatus.Active ||
                            i.Status == JobStatus.Paused ||
                            i.Status == JobStatus.Stopped || i.FailedToSubmit == true).ToListAsync();

            var materials = await readContext.Materials.ToListAsync();

            var transactionEntry = new ClientSubmissionEntry
            {
                JobEntries = jobs,
                MaterialEntries = materials
            };

            var returnedItem = await jobSubmissionService.SubmitJobTransaction(transactionEntry);

            var updatedJobs = returnedItem.JobEntries;

            // If three jobs are sent and the response holds one matching UniqueId with EndTime
            // set, only that job is marked. The with-copy also clears FailedToSubmit.
            var updatedItemsToMark = jobs
                .Where(i => updatedJobs.Any(j => j.UniqueId?.Equals(i.UniqueId) == true && j.EndTime != null))
                .Select(i => i.MarkSubmitted() with { FailedToSubmit = false }).ToList();

            // These entities were read by the other context, so UpdateRange attaches them here for
            // saving.
            writeContext.UpdateRange(updatedItemsToMark);

            await writeContext.SaveChangesAsync();
        }
        catch (Exception e)
        {
            CyrodorExceptionHandler.Error(e);
        }
    }

    private void CreateChannel()
    {
        if (GetSystemService(Context.NotificationService) is not NotificationManager notificationManager)
        {
            return;
        }

        var channel = new NotificationChannel(NotificationCreator.GetChannelId(), "CYRODOR Data Channel",
            NotificationImportance.Default);
        notificationManager.CreateNotificationChannel(channel);
    }
}
