/*
 * Backs the main page with data from the local database and the server API. GetLoggedInUserAsync
 * fills LoggedInEmployee, which VerifyVersion then needs for its location lookup.
 * StoreLatestVersion keeps one local copy of the server's version info, and GetRelevantJobIds
 * builds comma-joined work order lists. SetPushNotifications schedules stored notifications on the
 * device. Each method opens and disposes its own short-lived context from the factories.
 */
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.Maui.ApplicationModel;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Data.Enums;
using Plugin.LocalNotification;

namespace Cyrodor.Client.ViewModels;

public class MainPageViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Factories rather than contexts, so every method opens its own context and disposes it with
    /// await using.
    /// </summary>
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private readonly ApiLocationBasedConfigService _apiLocationBasedConfigService;
    private readonly ApiVersionService _apiVersionService;

    public MainPageViewModel(IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext, ApiLocationBasedConfigService apiLocationBasedConfigService, ApiVersionService apiVersionService)
    {
        _readContext = readContext;
        _writeContext = writeContext;
        _apiLocationBasedConfigService = apiLocationBasedConfigService;
        _apiVersionService = apiVersionService;
    }

    private ClientEmployee _loggedInEmployee;

    public ClientEmployee LoggedInEmployee
    {
        get => _loggedInEmployee;
        set
        {
            // Reference comparison, so assigning the same instance raises no PropertyChanged.
            if (_loggedInEmployee == value) return;
            _loggedInEmployee = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoggedInEmployee)));
        }
    }

    private string _activeJobIds;

    public string ActiveJobIds
    {
        get => _activeJobIds;
        set
        {
            // Ordinal comparison, so recomputing an unchanged list raises no event.
            if (string.Equals(_activeJobIds, value, StringComparison.Ordinal)) return;
            _activeJobIds = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(ActiveJobIds)));
        }
    }

    private string _pendingJobIds;

    public string PendingJobIds
    {
        get => _pendingJobIds;
        set
        {
            if (string.Equals(_pendingJobIds, value, StringComparison.Ordinal)) return;
            _pendingJobIds = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(PendingJobIds)));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Call GetLoggedInUserAsync first; with LoggedInEmployee null, the location lookup below
    /// throws. The device build must be numeric, or Convert.ToInt32 throws. For example, build "42"
    /// against a required 40 returns true, and an equal code also passes.
    /// </summary>
    public async Task<bool> VerifyVersion()
    {
        await using CyrodorReadContext readContext = await _readContext.CreateDbContextAsync();
        var requiredVersionCode = (await _apiLocationBasedConfigService.GetLocationValues(LoggedInEmployee.LocationId)).VersionCode;
        var deviceVersionCode = Convert.ToInt32(VersionTracking.CurrentBuild);
        return deviceVersionCode >= requiredVersionCode;
    }

    /// <summary>
    /// Adds the server's version row when none is stored, replaces the first stored row when its
    /// code differs, and does nothing when the codes match. Any failure is only written to the
    /// console, so callers never see it.
    /// </summary>
    public async Task StoreLatestVersion()
    {
        try
        {
            await using CyrodorReadContext readContext = await _readContext.CreateDbContextAsync();
            await using CyrodorWriteContext writeContext = await _writeContext.CreateDbContextAsync();
            var apiVersion = await _apiVersionService.GetVersionInfo();
            var localVersionInfo = await readContext.VersionInfo.FirstOrDefaultAsync();
            if (localVersionInfo == null || localVersionInfo.VersionCode != apiVersion.VersionCode)
            {
                if (localVersionInfo == null)
                {
                    await writeContext.AddAsync(apiVersion);
                }
                else
                {
                    // The removal and the add are both saved by the single SaveChangesAsync call
                    // below.
                    writeContext.Remove(localVersionInfo);
                    await writeContext.AddAsync(apiVersion);
                }

                await writeContext.SaveChangesAsync();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }
    /// <summary>
    /// Takes the first crew member flagged IsLoggedIn, or null when none is flagged.
    /// </summary>
    public async Task GetLoggedInUserAsync()
    {
        await using CyrodorReadContext readContext = await _readContext.CreateDbContextAsync();
        var employee = await readContext.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);
        LoggedInEmployee = employee;
    }
    /// <summary>
    /// One id per work order, comma-joined; e.g. three Active or Paused entries on orders 12, 12
    /// and 15 give "12, 15". An empty result gives an empty string. A work order with entries in
    /// both groups appears in both lists.
    /// </summary>
    public async Task GetRelevantJobIds()
    {
        await using CyrodorReadContext jobEntryReadContext = await _readContext.CreateDbContextAsync();

        var activeWorkOrderIds = await jobEntryReadContext.Jobs.Where(i => i.Status == JobStatus.Active || i.Status == JobStatus.Paused).GroupBy(i => i.WorkOrderId).Select(group => group.First().WorkOrderId).ToListAsync();
        ActiveJobIds = string.Join(", ", activeWorkOrderIds.Select(i => i.ToString()));
        // Pending means Stopped or FailedToSubmit, whatever the status.
        var pendingWorkOrderIds = await jobEntryReadContext.Jobs.Where(i => i.Status == JobStatus.Stopped || i.FailedToSubmit).GroupBy(i => i.WorkOrderId).Select(group => group.First().WorkOrderId).ToListAsync();
        PendingJobIds = string.Join(", ", pendingWorkOrderIds.Select(i => i.ToString()));
    }


    /// <summary>
    /// Each stored row becomes one local notification. It first fires today at its NotificationTime
    /// and repeats every RepeatFrequency days, using the enum's integer value. For example, 08:30
    /// with a value of 7 gives today at 08:30 and then every 7 days.
    /// </summary>
    public async Task SetPushNotifications()
    {
        await using CyrodorReadContext readContext = await _readContext.CreateDbContextAsync();

        var pushNotifications = await readContext.PushNotifications.ToListAsync();

        // An empty table schedules nothing.
        if (pushNotifications.Any())
        {
            pushNotifications.ForEach(notification =>
            {
                var request = new NotificationRequest
                {
                    NotificationId = notification.NotificationId,
                    Title = notification.NotificationTitle,
                    Description = notification.Notification,
                    Schedule = new NotificationRequestSchedule
                    {
                        NotifyTime = DateTime.Today.Add(notification.NotificationTime),
                        NotifyRepeatInterval = TimeSpan.FromDays((int)notification.RepeatFrequency)
                    }
                };

                LocalNotificationCenter.Current.Show(request);
            });
        }
    }

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
