/*
 * Backs the end-of-job screen: it loads the job-end questions, the location's settings, the
 * current job entry and its crew, then stops and submits those entries. `Init` must run first,
 * because it sets `Entry` and copies `WorkOrderId` into `InitialWorkOrderId`. `StopJob` and
 * `CheckMaterial` both depend on those values. Each method opens its own short-lived contexts from
 * the factories, reading through the read context and writing through the write context. `StopJob`
 * saves the entries locally in two stages around a single server submission, and it also calls
 * `SubmitHeatStressEntries` on the same pair of contexts.
 */
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.Maui.Devices.Sensors;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.ViewModels;

/// <summary>
/// Contexts come from factories rather than being held, so each async method creates and disposes
/// its own instance and no tracking state survives between calls.
/// </summary>
public class JobStopViewModel(
    ApiHeatStressAcknowledgementService apiHeatStressAcknowledgementService,
    ApiJobSubmissionService apiJobSubmissionService,
    ApiJobEntryService apiJobEntryService,
    IDbContextFactory<CyrodorReadContext> readContext,
    IDbContextFactory<CyrodorWriteContext> writeContext
) : INotifyPropertyChanged
{
    private readonly ApiHeatStressAcknowledgementService _apiHeatStressAcknowledgementService
        = apiHeatStressAcknowledgementService;

    private readonly ApiJobSubmissionService _apiJobSubmissionService = apiJobSubmissionService;

    private readonly ApiJobEntryService _apiJobEntryService = apiJobEntryService;

    private readonly IDbContextFactory<CyrodorReadContext> _readContext = readContext;

    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext = writeContext;

    private int _workOrderId;

    /// <summary>
    /// Set from `WorkOrderId` in `Init`; if `WorkOrderId` differs later, `StopJob` treats it as a
    /// work order swap and moves the stopped entries to the new id.
    /// </summary>
    private int _initialWorkOrderId;

    private List<CyrodorJobQuestion> _jobStopQuestions = [];

    private List<CyrodorJobAnswer> _jobStopAnswers = [];

    private List<ClientEmployee> _crewMembers = [];

    private bool _canCompleteJob;

    private bool _canAddMaterial;

    private bool _canAdjustStartTimes;

    private bool _lunchQuestionEnabled;

    private TimeSpan? _lunchTime;

    private bool _isComplete;

    private bool _isBusy;

    private bool _entryNeedsMaterial;

    /// <summary>
    /// Holds no entry until `Init` assigns one; `CheckMaterial` reads it, so calling that before
    /// `Init` dereferences a null.
    /// </summary>
    private ClientJobEntry _entry = default!;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// `Equals` on a `List` compares references, so assigning a new list raises `PropertyChanged`,
    /// but adding to or removing from the current list does not.
    /// </summary>
    public List<CyrodorJobQuestion> JobStopQuestions
    {
        get => _jobStopQuestions;
        set
        {
            if (Equals(_jobStopQuestions, value))
                return;

            _jobStopQuestions = value;

            OnPropertyChanged(nameof(JobStopQuestions));
        }
    }

    public List<CyrodorJobAnswer> JobStopAnswers
    {
        get => _jobStopAnswers;
        set
        {
            if (Equals(_jobStopAnswers, value))
                return;

            _jobStopAnswers = value;

            OnPropertyChanged(nameof(JobStopAnswers));
        }
    }

    public List<ClientEmployee> CrewMembers
    {
        get => _crewMembers;
        set
        {
            if (Equals(_crewMembers, value))
                return;

            _crewMembers = value;

            OnPropertyChanged(nameof(CrewMembers));
        }
    }

    public int WorkOrderId
    {
        get => _workOrderId;
        set
        {
            if (_workOrderId == value)
                return;

            _workOrderId = value;

            OnPropertyChanged(nameof(WorkOrderId));
        }
    }

    public int InitialWorkOrderId
    {
        get => _initialWorkOrderId;
        set
        {
            if (_initialWorkOrderId == value)
                return;

            _initialWorkOrderId = value;

            OnPropertyChanged(nameof(InitialWorkOrderId));
        }
    }

    public bool CanCompleteJob
    {
        get => _canCompleteJob;
        set
        {
            if (_canCompleteJob == value)
                return;

            _canCompleteJob = value;

            OnPropertyChanged(nameof(CanCompleteJob));
        }
    }

    public bool CanAddMaterial
    {
        get => _canAddMaterial;
        set
        {
            if (_canAddMaterial == value)
                return;

            _canAddMaterial = value;

            OnPropertyChanged(nameof(CanAddMaterial));
        }
    }

    public bool CanAdjustStartTimes
    {
        get => _canAdjustStartTimes;
        set
        {
            if (_canAdjustStartTimes == value)
                return;

            _canAdjustStartTimes = value;

            OnPropertyChanged(nameof(CanAdjustStartTimes));
        }
    }

    public bool LunchQuestionEnabled
    {
        get => _lunchQuestionEnabled;
        set
        {
            if (_lunchQuestionEnabled == value)
                return;

            _lunchQuestionEnabled = value;

            OnPropertyChanged(nameof(LunchQuestionEnabled));
        }
    }

    /// <summary>
    /// Copied from the location's config in `Init`, and stays null when no config row exists.
    /// </summary>
    public TimeSpan? LunchTime
    {
        get => _lunchTime;
        set
        {
            if (_lunchTime == value)
                return;

            _lunchTime = value;

            OnPropertyChanged(nameof(LunchTime));
        }
    }

    public bool IsComplete
    {
        get => _isComplete;
        set
        {
            if (_isComplete == value)
                return;

            _isComplete = value;

            OnPropertyChanged(nameof(IsComplete));
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value)
                return;

            _isBusy = value;

            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public bool EntryNeedsMaterial
    {
        get => _entryNeedsMaterial;
        set
        {
            if (_entryNeedsMaterial == value)
                return;

            _entryNeedsMaterial = value;

            OnPropertyChanged(nameof(EntryNeedsMaterial));
        }
    }

    public ClientJobEntry Entry
    {
        get => _entry;
        set
        {
            if (_entry == value)
                return;

            _entry = value;

            OnPropertyChanged(nameof(Entry));
        }
    }

    /// <summary>
    /// Loads screen data for the logged-in employee; `FirstAsync` throws when no crew member is
    /// flagged logged in.
    /// </summary>
    public async Task Init()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();

        // Determine if the work order was updated
        InitialWorkOrderId = WorkOrderId;

        // Get the logged in employee
        var loggedInEmployee = await readContext.CrewMembers
            .FirstAsync(i => i.IsLoggedIn);

        // Only top-level job-end questions for the employee's location are loaded, with two levels
        // of follow-up questions eagerly included and the roots ordered by `Id`.
        JobStopQuestions = await readContext.CyrodorJobQuestions
            .Where(i => i.IsJobEnd && i.LocationId == loggedInEmployee.LocationId &&
                        i.ParentQuestionId == null)
            .Include(i => i.FollowupQuestions)
            .ThenInclude(i => i.FollowupQuestions)
            .OrderBy(i => i.Id)
            .ToListAsync();

        var config = await readContext.GeneralConfigs
            .FirstOrDefaultAsync(i => i.LocationId == loggedInEmployee.LocationId);

        // With no config row for the location, every flag below is false and `LunchTime` is null.
        CanCompleteJob = config?.ShowCompleteOption ?? false;

        CanAdjustStartTimes = config?.AllowStartTimeEdits ?? false;

        LunchQuestionEnabled = config?.AskLunchQuestion ?? false;

        LunchTime = config?.LunchTime;

        //==========================
        // Get Active Jobs
        //==========================
        var activeJob = await readContext.Jobs
            .FirstAsync(i => i.WorkOrderId == WorkOrderId &&
                            (i.Status == JobStatus.Active || i.Status == JobStatus.Paused));

        // `FirstAsync` above throws when the work order has no active or paused entry, so `Init`
        // requires one; when several exist, the first returned becomes `Entry`.
        Entry = activeJob;

        // Determine if this task should have material entries
        CanAddMaterial = Entry.CanAddMaterial;

        //==========================
        // Get All Active Entries
        //==========================

        var activeJobs = await readContext.Jobs
            .Where(i => i.WorkOrderId == WorkOrderId && i.Status == JobStatus.Active)
            .ToListAsync();

        // Only Active entries count here, so employees whose entries are only Paused are left out
        // of `CrewMembers`; `Distinct` collapses several entries for one employee.
        var employeeIds = activeJobs
            .Select(i => i.EmployeeId)
            .Distinct()
            .ToList();

        var employees = await readContext.CrewMembers
            .Where(i => employeeIds.Any(id => id == i.Id))
            .ToListAsync();

        CrewMembers = employees;
    }

    /// <summary>
    /// Returns false when the server returns a different number of job or material entries than
    /// were sent, or when a step fails. Nothing after the first save is then persisted.
    /// </summary>
    public async Task<bool> StopJob()
    {
        // Any exception in the steps below is written to the console and turns into a false
        // result.
        try
        {
            await using var readContext = await _readContext.CreateDbContextAsync();

            await using var writeContext = await _writeContext.CreateDbContextAsync();

            var workOrderIdChanged = InitialWorkOrderId != WorkOrderId;

            var (latitude, longitude) = await GetLocationData();

            // Selects by the initial work order id and also picks up entries flagged
            // `FailedToSubmit` whatever their status, so an earlier failed submission is retried
            // here. No tracking is used because changed copies are written through the write
            // context.
            var activeJobs = await readContext.Jobs
                .AsNoTracking()
                .Where(i => i.WorkOrderId == InitialWorkOrderId &&
                            (i.Status == JobStatus.Active || i.Status == JobStatus.Paused ||
                             i.FailedToSubmit))
                .ToListAsync();

            var stoppedJobs = new List<ClientJobEntry>();

            var employeeIds = new List<int>();

            var locationTrackingEntries = new List<ClientLocationTracking>();

            // Reassigning `job` inside the lambda changes only the local variable, so `activeJobs`
            // keeps the original entries while `stoppedJobs` collects the stopped copies.
            activeJobs.ForEach(job =>
            {
                // Update work order if applicable, this is only done when a swap is performed
                if (workOrderIdChanged)
                    job = job.UpdateWorkOrderId(WorkOrderId);

                job.EndLatitude = latitude;

                job.EndLongitude = longitude;

                // `IsComplete` is passed through, so the user's completion choice is applied to
                // every entry being stopped.
                var stoppedJob = job.StopJob(IsComplete);

                stoppedJobs.Add(stoppedJob);

                employeeIds.Add(stoppedJob.EmployeeId);

                var locationDetails = stoppedJob.CreateLocationTrackingEntry(
                    latitude,
                    longitude
                );

                locationTrackingEntries.Add(locationDetails);
            });

            var userSettings = await readContext.UserSettings.FirstOrDefaultAsync();

            if (userSettings != null)
            {
                // The `with` expression makes a changed copy, which is then attached to the write
                // context as an update.
                userSettings = userSettings with
                {
                    LastJobEndTime = DateTime.Now
                };

                writeContext.Update(userSettings);
            }

            await writeContext.AddRangeAsync(locationTrackingEntries);

            // First save: the user settings and location-tracking rows are stored before any
            // network call, so they stay even when the submission later fails.
            await writeContext.SaveChangesAsync();

            // Narrows the stopped entries' employees to those still marked `OnJob`; only these get
            // heat-stress handling and a job-state update.
            var employees = await readContext.CrewMembers
                .Where(i => employeeIds.Any(id => id == i.Id) && i.JobState == EmployeeState.OnJob)
                .ToListAsync();

            // Heat stress removals or Unsubmitted updates are only tracked here. They reach the
            // database only through the save in the success branch.
            await SubmitHeatStressEntries(readContext, writeContext, employees);

            var updatedEmployees = new List<ClientEmployee>();

            // `UpdateJobState` returns a new instance, which is collected for the update. The list
            // already holds the acknowledgement timestamps set by `SubmitHeatStressEntries`,
            // because that method replaces elements of this same list.
            employees.ForEach(emp =>
            {
                emp = emp.UpdateJobState();
                updatedEmployees.Add(emp);
            });

            writeContext.UpdateRange(updatedEmployees);
            
            // The logged-in employee is reused from the stopped crew when present; otherwise it is
            // queried, and `FirstAsync` throws, giving false, if nobody is logged in.
            var loggedInEmployee = employees.Any(i => i.IsLoggedIn)
                ? employees.First(i => i.IsLoggedIn)
                : await readContext.CrewMembers
                    .FirstAsync(i => i.IsLoggedIn);

            // Update the work order ids for any remaining paused jobs in the database
            if (workOrderIdChanged)
                await _apiJobEntryService.UpdateWorkOrderIds(
                    InitialWorkOrderId,
                    WorkOrderId,
                    loggedInEmployee.Id
                );

            // Get the unique ids of all the jobs that were ended
            var uniqueJobIds = stoppedJobs
                .Select(i => i.UniqueId)
                .ToList();

            // Get material entries that should be submitted as well
            var materialEntries = await readContext.Materials
                .Where(i => uniqueJobIds.Contains(i.JobId))
                .ToListAsync();

            // Post all user entries and submission data in a single transaction
            var submission = new ClientSubmissionEntry
            {
                JobEntries = stoppedJobs,
                MaterialEntries = materialEntries
            };

            // The server result is judged only by counts. For example, sending 3 job entries and 2
            // material entries counts as success only if 3 and 2 come back.
            var submitted = await _apiJobSubmissionService.SubmitJobTransaction(submission);

            // Check if there is any data left to remove
            if (submitted.JobEntries.Count == submission.JobEntries.Count &&
                submitted.MaterialEntries.Count == submission.MaterialEntries.Count)
            {
                /* Get any submitted entries that might be current in the database and update
                 them to be submitted */
                if (stoppedJobs.Where(i => uniqueJobIds.Contains(i.UniqueId))
                    .Select(job => job.MarkSubmitted() with { FailedToSubmit = false })
                    .Concat(activeJobs).DistinctBy(i => i.UniqueId).ToList() is
                    { } localUpdatedJobs)
                    writeContext.UpdateRange(localUpdatedJobs);

                // Removes the queued work order for the initial id, if one exists, once the
                // submission is accepted.
                var queuedWorkOrder = await readContext.QueuedWorkOrders
                    .FirstOrDefaultAsync(i => i.WorkOrderId == InitialWorkOrderId);

                if (queuedWorkOrder is not null)
                {
                    writeContext.Remove(queuedWorkOrder);    
                }

                // Second save: it commits the heat-stress changes, employee states, submitted
                // entries and queue removal together. `DistinctBy` above keeps the first entry per
                // `UniqueId`, so the submitted copy wins over the original from `activeJobs`. On a
                // count mismatch this save never runs, and the tracked changes are dropped with
                // the context.
                await writeContext.SaveChangesAsync();
            }
            else
            {
                return false;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            return false;
        }

        // Reached only when the counts matched and the second save completed.
        return true;
    }

    /// <summary>
    /// Sends every stored acknowledgement for these employees. On success the local rows are
    /// removed; on failure they are marked Unsubmitted. Nothing is done when none exist. Changes are
    /// only tracked, not saved.
    /// </summary>
    private async Task SubmitHeatStressEntries(
        CyrodorReadContext readContext, CyrodorWriteContext writeContext,
        List<ClientEmployee> employees
    )
    {
        // The employee ids are used to find every locally stored acknowledgement, whatever its
        // status.
        var empIds = employees.Select(i => i.Id).ToList();

        // Check if employees have any sent heat stress acknowledgements
        var existingAcknowledgements = await readContext.HeatStressAcknowledgements
            .Where(i => empIds.Any(id => id == i.EmployeeId))
            .ToListAsync();

        // The caller's list elements are replaced with copies stamped with the current time. This
        // happens only when at least one acknowledgement exists, whether or not sending succeeds.
        if (existingAcknowledgements.Count != 0)
        {
            // Update last acknowledgement time now
            for (var i = 0; i < employees.Count; i++)
                employees[i] = employees[i] with { LastHeatStressAcknowledgement = DateTime.Now };

            // The copies sent have `Id` reset to 0, while the originals, with their local ids, are
            // the rows removed after a successful call.
            try
            {
                // Attempt to send these heat stress acknowledgements and delete if successful
                await _apiHeatStressAcknowledgementService.CreateHeatStressAcknowledgements(
                    existingAcknowledgements
                        .Select(i => i with { Id = 0 })
                        .ToList()
                );

                writeContext.RemoveRange(existingAcknowledgements);
            }
            catch (Exception)
            {
                // Mark them as unsent so we can try again later if unsuccessful 
                existingAcknowledgements.ForEach(ack =>
                {
                    // A changed copy is attached as an update; the entity read earlier is left as
                    // it was.
                    ack = ack with { Status = HeatStressStatus.Unsubmitted };

                    writeContext.Update(ack);
                });
            }
        }
    }

    /// <summary>
    /// Uses the device's last known location rather than requesting a new fix; with no location,
    /// both coordinates are null and stored as such on the entries.
    /// </summary>
    private static async Task<LocationData> GetLocationData()
    {
        var lastKnownLocation = await Geolocation.GetLastKnownLocationAsync();

        if (lastKnownLocation == null) return new LocationData(null, null);

        // Rounds to 8 decimal places on the returned `Location` object itself, so 45.123456789
        // becomes 45.12345679.
        lastKnownLocation.Latitude = Math.Round(lastKnownLocation.Latitude, 8);

        lastKnownLocation.Longitude =
            Math.Round(lastKnownLocation.Longitude, 8);

        return new LocationData(lastKnownLocation.Latitude, lastKnownLocation.Longitude);
    }

    /// <summary>
    /// Sets `EntryNeedsMaterial` only for entries that should have material; otherwise the flag
    /// keeps its previous value.
    /// </summary>
    public async Task CheckMaterial()
    {
        if (!Entry.ShouldHaveMaterial)
            return;

        await using var readContext = await _readContext.CreateDbContextAsync();

        // Check if original entry had material entries
        var hasMaterialEntries = await readContext.Materials
            .AnyAsync(i => i.JobId.Equals(Entry.UniqueId));

        // An entry that should have material and has no material rows keyed to its UniqueId needs material.
        EntryNeedsMaterial = !hasMaterialEntries;
    }

    /// <summary>
    /// Returns every queued work order with no filter, read through a fresh context.
    /// </summary>
    public async Task<List<QueuedWorkOrder>> GetQueuedWorkOrders()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();

        return await readContext.QueuedWorkOrders.ToListAsync();
    }

    /// <summary>
    /// Raises the event with the given property name; all of the setters above call it only when
    /// the value actually changes.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
