/*
 * Runs the job-start screen. InitAsync loads user settings, crew, job-start questions, job types
 * and locally stored dispatch work orders through a read context. StartJob checks CanStartJob,
 * then saves job, location-tracking and heat-stress entries through a separate write context,
 * marks the selected crew on job, and then tries to submit to the API. The refresh command fetches
 * work orders from the API using filters stored locally and flags the ones held in the local
 * queue. AddToQueueAsync and RemoveFromQueueAsync keep that queue table and the shown IsQueued
 * flags in step. Setters that feed CanStartJob also raise its change notification so bound
 * controls re-evaluate it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Services;
using Cyrodor.Client.Data.Extensions;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.ViewModels;

public class JobStartViewModel : INotifyPropertyChanged
{
    private readonly ApiJobEntryService _apiJobEntryService;
    private readonly ApiJobSubmissionService _apiJobSubmissionService;
    private readonly ApiHeatStressAcknowledgementService _apiHeatStressAcknowledgementService;
    private readonly GetEmployeesNeedingHeatStressService _getEmployeesNeedingHeatStressService;
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    /// <summary>
    /// Job-start questions with this LocationId are loaded alongside those for the logged-in
    /// employee's own location.
    /// </summary>
    private const int NewLocationId = 85;
    private List<ClientEmployee> _crewMembers = new();
    private List<CyrodorJobQuestion> _jobStartQuestions = new();
    private List<CyrodorJobAnswer> _jobStartAnswers = new();
    private List<string> _jobTypes = new();
    private UserSettings? _settings;
    private string? _selectedJobTypeString;
    private JobType? _jobType;
    private int? _workOrderId;
    private bool _isBusy;
    private string? _busyMessage;
    /// <summary>
    /// Start of the current week: DayOfWeek counts from Sunday as 0, so on a Wednesday (3) this is
    /// the Sunday three days earlier at midnight.
    /// </summary>
    private DateTime? _dispatchStartDate = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
    /// <summary>
    /// End of the same week: that Sunday plus 6 days and 23:59:59, which is Saturday 23:59:59.
    /// </summary>
    private DateTime? _dispatchEndDate = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek)
                                              .AddDays(6)
                                              .AddHours(23)
                                              .AddMinutes(59)
                                              .AddSeconds(59);
    public event PropertyChangedEventHandler? PropertyChanged;

    public List<ClientEmployee> CrewMembers
    {
        get => _crewMembers;
        set
        {
            // For lists, Equals compares references, so the notifications fire only when a
            // different list is assigned. Toggling IsSelected on an item does not pass through
            // here.
            if (Equals(_crewMembers, value)) return;
            _crewMembers = value;
            OnPropertyChanged(nameof(CanStartJob));
            OnPropertyChanged(nameof(CrewMembers));
        }
    }

    public List<CyrodorJobQuestion> JobStartQuestions
    {
        get => _jobStartQuestions;
        set
        {
            if (Equals(_jobStartQuestions, value)) return;
            _jobStartQuestions = value;
            OnPropertyChanged(nameof(JobStartQuestions));
        }
    }

    public List<CyrodorJobAnswer> JobStartAnswers
    {
        get => _jobStartAnswers;
        set
        {
            if (Equals(_jobStartAnswers, value)) return;
            _jobStartAnswers = value;
            OnPropertyChanged(nameof(JobStartAnswers));
        }
    }

    public List<string> JobTypes
    {
        get => _jobTypes;
        set
        {
            if (Equals(_jobTypes, value)) return;
            _jobTypes = value;
            OnPropertyChanged(nameof(JobTypes));
        }
    }

    public UserSettings? Settings
    {
        get => _settings;
        set
        {
            if (_settings == value) return;
            _settings = value;
            OnPropertyChanged(nameof(Settings));
        }
    }

    public string? SelectedJobTypeString
    {
        get => _selectedJobTypeString;
        set
        {
            // Setting the text does not change JobType; SetSelectedJobType turns it into the enum,
            // and StartJob calls that.
            if (string.Equals(_selectedJobTypeString, value, StringComparison.Ordinal)) return;
            _selectedJobTypeString = value;
            OnPropertyChanged(nameof(SelectedJobTypeString));
        }
    }

    public JobType? JobType
    {
        get => _jobType;
        set
        {
            // Both JobType and WorkOrderId feed CanStartJob, so their setters raise its
            // notification as well.
            if (Nullable.Equals(_jobType, value)) return;
            _jobType = value;
            OnPropertyChanged(nameof(CanStartJob));
            OnPropertyChanged(nameof(JobType));
        }
    }

    public int? WorkOrderId
    {
        get => _workOrderId;
        set
        {
            if (Nullable.Equals(_workOrderId, value)) return;
            _workOrderId = value;
            OnPropertyChanged(nameof(CanStartJob));
            OnPropertyChanged(nameof(WorkOrderId));
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value) return;
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public string? BusyMessage
    {
        get => _busyMessage;
        set
        {
            if (string.Equals(_busyMessage, value, StringComparison.Ordinal)) return;
            _busyMessage = value;
            OnPropertyChanged(nameof(BusyMessage));
        }
    }

    /// <summary>
    /// True only when a job type other than Unknown is set, a work order id is present and at least
    /// one crew member is selected. For example, WorkOrderId 42 with JobType Unknown gives false.
    /// </summary>
    public bool CanStartJob =>
        JobType is not null and not Domain.Enums.JobType.Unknown
        && WorkOrderId is not null
        && CrewMembers?.Any(i => i.IsSelected) == true;

    public DateTime? DispatchStartDate
    {
        get => _dispatchStartDate;
        set
        {
            if (_dispatchStartDate == value) return;
            _dispatchStartDate = value;
            OnPropertyChanged(nameof(DispatchStartDate));
        }
    }

    public DateTime? DispatchEndDate
    {
        get => _dispatchEndDate;
        set
        {
            if (_dispatchEndDate == value) return;
            _dispatchEndDate = value;
            OnPropertyChanged(nameof(DispatchEndDate));
        }
    }

    public ICommand RefreshCommand { get; }
    public ClientEmployee? LoggedInEmployee
    {
        get => _loggedInEmployee;
        set
        {
            if (_loggedInEmployee == value) return;
            _loggedInEmployee = value;
            OnPropertyChanged(nameof(LoggedInEmployee));
        }
    }

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set
        {
            if (_isRefreshing == value) return;
            _isRefreshing = value;
            OnPropertyChanged(nameof(IsRefreshing));
        }
    }

    /// <summary>
    /// Only init is offered, so the same collection instance stays bound. Refreshes clear it and
    /// refill it rather than replacing it.
    /// </summary>
    public ObservableCollection<DispatchWorkOrderData> WorkOrders
    {
        get => _workOrders;
        init
        {
            if (Equals(_workOrders, value)) return;
            _workOrders = value;
            OnPropertyChanged(nameof(WorkOrders));
        }
    }

    private bool _isRefreshing;
    private readonly ObservableCollection<DispatchWorkOrderData> _workOrders = new();
    private ClientEmployee? _loggedInEmployee;


    public JobStartViewModel(ApiJobEntryService apiJobEntryService, ApiJobSubmissionService apiJobSubmissionService,
        ApiHeatStressAcknowledgementService apiHeatStressAcknowledgementService,
        GetEmployeesNeedingHeatStressService getEmployeesNeedingHeatStressService,
        IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext)
    {
        _apiJobEntryService = apiJobEntryService;
        _apiJobSubmissionService = apiJobSubmissionService;
        _apiHeatStressAcknowledgementService = apiHeatStressAcknowledgementService;
        _getEmployeesNeedingHeatStressService = getEmployeesNeedingHeatStressService;
        _readContext = readContext;
        _writeContext = writeContext;
        RefreshCommand = new Command(ExecuteRefreshCommand);
        // The load starts without being awaited, so the constructor returns while the properties
        // are still empty.
        _ = InitAsync();
    }

    public async Task InitAsync()
    {
        // Each call opens its own read context, and the context is disposed when the method ends.
        await using var readContext = await _readContext.CreateDbContextAsync();
        Settings = await readContext.UserSettings.FirstOrDefaultAsync();
        // With DisplayAllCrew every crew member is listed, ordered by JobState descending;
        // otherwise only OffJob members are listed.
        CrewMembers = Settings?.DisplayAllCrew == true
            ? await readContext.CrewMembers.OrderByDescending(i => i.JobState).ToListAsync()
            : await readContext.CrewMembers.Where(i => i.JobState == EmployeeState.OffJob).ToListAsync();
        // If no employee is logged in, a new ClientEmployee is used, so the question query below
        // never reads a null LocationId source.
        LoggedInEmployee = await readContext.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn) ?? new();

        // Only top-level job-start questions are taken, meaning those with no ParentQuestionId.
        // Their follow-ups are loaded through Include, and the results are ordered by Id.
        JobStartQuestions = await readContext.CyrodorJobQuestions
            .Where(i => i.IsJobStart && (i.LocationId == LoggedInEmployee.LocationId || i.LocationId == NewLocationId) && i.ParentQuestionId == null)
            .Include(i => i.FollowupQuestions)
            .OrderBy(i => i.Id)
            .ToListAsync();

        var jobTypes = await readContext.JobTypes.ToListAsync();
        // If the table is empty, a single Maintenance type with Id 1 is used, so the picker is
        // never empty.
        if (jobTypes.Count == 0) jobTypes.Add(new() { Id = 1, JobType = "Maintenance" });
        
        jobTypes = jobTypes.OrderBy(i => i.Id).ToList();
        JobTypes = jobTypes.Select(i => i.JobType).ToList();
        // When exactly one job type exists, it is preselected.
        if (JobTypes.Count == 1) SelectedJobTypeString = JobTypes.First();

        var dispatchWorkOrders = await readContext.DispatchWorkOrders.ToListAsync();
        var queuedWorkOrders = await readContext.QueuedWorkOrders.ToListAsync();
        // The shown list is replaced only when the local table has rows. An empty table leaves
        // WorkOrders as it was.
        if (dispatchWorkOrders.Count > 0)
        {
            WorkOrders.Clear();
            dispatchWorkOrders.ForEach(wo =>
            {
                // The with expression makes a flagged copy for display. The stored row is not
                // changed.
                if (queuedWorkOrders.Any(i => i.WorkOrderId == wo.WorkOrderId)) wo = wo with { IsQueued = true };
                WorkOrders.Add(wo);
            });
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    /// <summary>
    /// Whitespace is stripped before parsing, so a spaced display name can still match an enum
    /// name. Text that does not parse gives Unknown, which keeps CanStartJob false.
    /// </summary>
    public void SetSelectedJobType(string? jobTypeString) =>
        JobType = Enum.TryParse<JobType>(jobTypeString.RemoveWhiteSpace(), out var jobType) ? jobType : Domain.Enums.JobType.Unknown;

    public async Task<bool> StartJob()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        // With no selection, "Unknown" is parsed, and the method returns false before anything is
        // written.
        SetSelectedJobType(SelectedJobTypeString ?? "Unknown");
        if (!CanStartJob) return false;

        // When the device has no last known location, both coordinates are null.
        var locationData = await GetLocationData();
        var crewMembers = CrewMembers.Where(i => i.IsSelected).ToList();
        var version = VersionTracking.CurrentVersion;
        // The logged-in employee is read again here. If none is found, a null id goes into the job
        // entries.
        var loggedInEmployee = await readContext.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);
        // Missing PhoneNumber or OsVersion rows become empty configs, and their Value is passed on
        // as it stands.
        var phoneNumberConfig = await readContext.SystemConfig.FirstOrDefaultAsync(i => i.Name.Equals("PhoneNumber"))
                                ?? new();
        var osVersionConfig = await readContext.SystemConfig.FirstOrDefaultAsync(i => i.Name.Equals("OsVersion"))
                           ?? new();
        var workOrderId = WorkOrderId ?? 1;
        var jobType = JobType ?? Domain.Enums.JobType.CYRODORToHMI;
        // One location-tracking entry is created for each job entry returned, using the same
        // coordinates.
        var jobEntries = ClientJobEntry.StartJob(workOrderId, jobType, crewMembers, phoneNumberConfig.Value!,
            osVersionConfig.Value!, locationData, loggedInEmployee?.Id, version);
        var locationTrackingEntries = new List<ClientLocationTracking>();
        jobEntries.ForEach(job => locationTrackingEntries.Add(job.CreateLocationTrackingEntry(
            locationData.Latitude, locationData.Longitude, true)));
        
        // Today's heat index is the first row created today. If there is none, the heat-stress
        // entries below record zero.
        var todaysHeatIndex = await readContext.HeatIndexData.FirstOrDefaultAsync(i => ((DateTime)i.CreatedDate).Date == DateTime.Today.Date);
        // One heat-stress entry is built for each selected crew member starting the job.
        var heatIndexTrackingEntries = crewMembers.Select(i => new ClientHeatStressTracking
        {
            EmployeeId = i.Id,
            Date = DateTime.Now,
            HeatIndex = todaysHeatIndex?.HeatIndexValue ?? Decimal.Zero,
            Latitude = locationData.Latitude,
            Longitude = locationData.Longitude
        }).ToList();

        // Entries are saved locally and the crew is updated before anything is sent, so a failed
        // submission still leaves the local record, the heat-stress entries and crew state in place.
        writeContext.AddRange(jobEntries);
        await writeContext.AddRangeAsync(locationTrackingEntries);
        await writeContext.AddRangeAsync(heatIndexTrackingEntries);
        // A single SaveChanges commits the job, location and heat-stress entries together.
        await writeContext.SaveChangesAsync();
        // This runs after the save and uses its own contexts, so crew state is updated only once
        // the entries are stored.
        UpdateCrew(crewMembers);

        try
        {
            // The job transaction is sent first. If it throws, the heat-stress items are not sent.
            await _apiJobSubmissionService.SubmitJobTransaction(new() { JobEntries = jobEntries });
            await _apiHeatStressAcknowledgementService.SubmitHeatStressTrackingItems(heatIndexTrackingEntries);
        }
        catch (Exception)
        {
            // Submission failures are ignored; the entries are already saved locally.
        }

        // Returns true once the local saves and crew update are done, whatever the API outcome.
        return true;
    }

    /// <summary>
    /// Uses only the cached last known fix; no new location request is made.
    /// </summary>
    private static async Task<LocationData> GetLocationData()
    {
        var location = await Geolocation.Default.GetLastKnownLocationAsync();
        if (location is null) return new(null, null);
        // Coordinates are rounded to 8 decimal places, so 12.3456789012 becomes 12.3456789.
        location.Latitude = Math.Round(location.Latitude, 8);
        location.Longitude = Math.Round(location.Longitude, 8);
        return new(location.Latitude, location.Longitude);
    }

    private void UpdateCrew(IEnumerable<ClientEmployee> crew)
    {
        using var readContext = _readContext.CreateDbContext();
        using var writeContext = _writeContext.CreateDbContext();
        // Only the ids of the passed crew are used; the rows are reloaded from the database rather
        // than taken from the in-memory objects.
        var crewMemberIds = crew.Select(i => i.Id).ToList();
        // Rows read through the read context are copied with the crew moved to OnJob and
        // unticked. UpdateRange then attaches the copies to the write context as modified.
        var crewMembersToUpdate = readContext.CrewMembers.Where(i => crewMemberIds.Contains(i.Id)).ToList()
            .Select(i => i with { IsSelected = false, JobState = EmployeeState.OnJob }).ToList();

        // The in-memory CrewMembers items are not changed here. They keep their IsSelected and
        // JobState until the list is loaded again.
        writeContext.UpdateRange(crewMembersToUpdate);
        writeContext.SaveChanges();
    }

    /// <summary>
    /// This is async void because it is a command handler. Exceptions inside the try are written to
    /// the console, and the finally block always clears IsRefreshing so the refresh indicator
    /// stops.
    /// </summary>
    private async void ExecuteRefreshCommand()
    {
        try
        {
            // The list is cleared first, so a failed request leaves it empty.
            WorkOrders.Clear();
            await using var readContext = await _readContext.CreateDbContextAsync();
            await using var writeContext = await _writeContext.CreateDbContextAsync();
            var securityLocations = await readContext.SecurityLocations.ToListAsync();
            var statusItems = await readContext.StatusItems.ToListAsync();
            var dispatchFilter = await readContext.DispatchFilters.FirstOrDefaultAsync();
            // The request is built from locally stored selections: checked locations and status
            // items, optional filter fields, and the dispatch date range. With no filter row, the
            // text fields are null and ShowMemo is false.
            var request = new DispatchWorkOrderRequest
            {
                LocationIds = securityLocations.Where(i => i.IsSelected).Select(i => i.Id).ToList(),
                StatusItems = statusItems.Where(i => i.IsSelected).ToList(),
                Service = dispatchFilter?.Service,
                Customer = dispatchFilter?.Customer,
                CrewForeman = dispatchFilter?.CrewForeman,
                ShowMemo = dispatchFilter?.ShowMemo ?? false,
                StartDate = DispatchStartDate,
                EndDate = DispatchEndDate
            };
            var dispatchWorkOrders = await _apiJobEntryService.GetDispatchWorkOrders(request);
            var queuedWorkOrders = await readContext.QueuedWorkOrders.ToListAsync();
            // Each work order is copied with display flags. IsQueued is set when it is in the
            // local queue. ShowMemo is set only when memo display was requested and WoMemo is
            // non-empty. ShowSchedulerMemo is set whenever SchedulerMemo is non-empty.
            dispatchWorkOrders.ForEach(wo =>
            {
                if (queuedWorkOrders.Any(i => i.WorkOrderId == wo.WorkOrderId)) wo = wo with { IsQueued = true };
                if (request.ShowMemo == true && !string.IsNullOrEmpty(wo.WoMemo)) wo = wo with { ShowMemo = true };
                if (!string.IsNullOrEmpty(wo.SchedulerMemo)) wo = wo with { ShowSchedulerMemo = true };
                WorkOrders.Add(wo);
            });
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    /// <summary>
    /// Picking a dispatched work order sets its id and the job type text. JobType itself is
    /// resolved later, in StartJob.
    /// </summary>
    public void SetDispatchData(DispatchWorkOrderData workOrderData)
    {
        WorkOrderId = workOrderData.WorkOrderId;
        SelectedJobTypeString = "Maintenance";
    }

    public async Task<List<ClientEmployee>> GetEmployeesRequiringHeatAcknowledgement()
    {
        var employeesRequiringAcknowledgement = new List<ClientEmployee>();
        // IsBusy brackets the lookup. Since the catch takes every exception, it is reset on both
        // paths.
        IsBusy = true;

        try
        {
            // Any exception leaves the selected crew needing acknowledgement, to be safe.
            employeesRequiringAcknowledgement = await _getEmployeesNeedingHeatStressService
                .GetEmployeesRequiringHeatAcknowledgement(CrewMembers);
        }
        catch
        {
            // On failure, every selected crew member is treated as needing acknowledgement.
            employeesRequiringAcknowledgement = CrewMembers.Where(i => i.IsSelected).ToList();
        }

        IsBusy = false;
        return employeesRequiringAcknowledgement;
    }

    public async Task AddToQueueAsync(DispatchWorkOrderData item)
    {
        await using var writeContext = await _writeContext.CreateDbContextAsync();
        // If the item is not in WorkOrders, nothing is saved.
        var index = WorkOrders.IndexOf(item);
        if (index != -1)
        {
            // Replacing the element at its index makes the ObservableCollection raise a replace
            // notification, so the view shows the queued flag.
            WorkOrders[index] = item with { IsQueued = true };
            var queuedWorkOrder = new QueuedWorkOrder().FromDispatchWorkOrder(item);
            await writeContext.AddAsync(queuedWorkOrder);
            await writeContext.SaveChangesAsync();
        }
    }

    public async Task RemoveFromQueueAsync(DispatchWorkOrderData item)
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();
        var index = WorkOrders.IndexOf(item);
        if (index != -1)
        {
            // The shown flag is cleared even when no queue row exists.
            WorkOrders[index] = item with { IsQueued = false };
            // Only the first queue row for this work order is removed.
            var queuedWorkOrder = await readContext.QueuedWorkOrders.FirstOrDefaultAsync(i => i.WorkOrderId == item.WorkOrderId);
            if (queuedWorkOrder is not null)
            {
                // The entity was read through the read context. Remove attaches it to the write
                // context as deleted, and SaveChanges then deletes the row.
                writeContext.Remove(queuedWorkOrder);
                await writeContext.SaveChangesAsync();
            }
        }
    }
}
