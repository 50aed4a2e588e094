/*
 * Loads the active jobs of one work order, with their crew members, into editable start-time
 * entries, and writes changed start times back. InitAsync reads through a read context and builds
 * JobEntries. UpdateJobs reads each changed job again by its unique id and saves a modified copy
 * through a separate write context. WorkOrderId must be set before InitAsync is called again, and
 * UpdateJobs works only on the entries from the last load.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cyrodor.Client.ViewModels;

public class StartTimeAdjustmentViewModel : INotifyPropertyChanged
{
    #region Private Fields

    /// <summary>
    /// Factories rather than contexts, so each method creates and disposes its own short-lived
    /// context instead of holding one across calls.
    /// </summary>
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private bool isBusy;
    private int workOrderId;
    private List<ClientJobEntry> jobs = [];
    private List<ClientEmployee> employees = [];
    private List<ClientJobEntryStartTimeEdit> jobEntries = [];

    #endregion

    #region Public Events

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion

    #region Public Properties

    public bool IsBusy
    {
        get => isBusy;
        set
        {
            if (isBusy == value)
            {
                return;
            }

            isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public int WorkOrderId
    {
        get => workOrderId;
        set
        {
            if (workOrderId == value)
            {
                return;
            }

            workOrderId = value;
            OnPropertyChanged(nameof(WorkOrderId));
        }
    }

    public List<ClientJobEntry> Jobs
    {
        get => jobs;
        set
        {
            // Equals compares list references here, so assigning any new list raises
            // PropertyChanged even with equal contents, while changes made inside the current list
            // raise nothing.
            if (Equals(jobs, value))
            {
                return;
            }

            jobs = value;
            OnPropertyChanged(nameof(Jobs));
        }
    }

    public List<ClientEmployee> Employees
    {
        get => employees;
        set
        {
            if (Equals(employees, value))
            {
                return;
            }

            employees = value;
            OnPropertyChanged(nameof(Employees));
        }
    }

    public List<ClientJobEntryStartTimeEdit> JobEntries
    {
        get => jobEntries;
        set
        {
            if (Equals(jobEntries, value))
            {
                return;
            }

            jobEntries = value;
            OnPropertyChanged(nameof(JobEntries));
        }
    }

    #endregion

    #region Constructors

    public StartTimeAdjustmentViewModel(IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext)
    {
        _readContext = readContext;
        _writeContext = writeContext;
        InitAsync();
    }

    public async Task InitAsync()
    {
        // The constructor's call comes before the page sets the work order: nothing to load yet.
        if (WorkOrderId == 0)
        {
            return;
        }

        await using var readContext = await _readContext.CreateDbContextAsync();

        // Only jobs with Active status in the chosen work order are loaded; everything below is
        // built from this list.
        Jobs = await readContext.Jobs.Where(i => i.Status == JobStatus.Active).Where(i => i.WorkOrderId == WorkOrderId).ToListAsync();

        var employeeIds = Jobs.Select(i => i.EmployeeId).Distinct().ToList();
        // Contains on the id list becomes a single query for all crew members at once; Distinct
        // drops ids that repeat when one employee has several jobs.
        Employees = await readContext.CrewMembers.Where(i => employeeIds.Contains(i.Id)).ToListAsync();

        // A new list each load, so a second load does not add the entries again and the view hears of it.
        var entries = new List<ClientJobEntryStartTimeEdit>();
        foreach (var job in Jobs)
        {
            // A job moved before keeps its first start in InitialStartTime; a job never moved has
            // none, so its current start is used and both times begin equal.
            var time = job.InitialStartTime ?? job.StartTime;
            var crewMember = Employees.FirstOrDefault(i => i.Id == job.EmployeeId);

            // A job whose employee is not among the loaded crew members gets no entry and cannot
            // be adjusted here.
            if (crewMember == null)
            {
                continue;
            }

            entries.Add(new ClientJobEntryStartTimeEdit(new Services.UserNotifier())
            {
                Id = job.Id,
                UniqueId = job.UniqueId ?? string.Empty,
                EmployeeId = crewMember.Id,
                EmployeeName = crewMember.Name,
                InitialStartTime = time,
                UpdatedStartTime = job.StartTime,
                CreateDate = DateTime.Now,
                PhoneNumber = job.PhoneNumber,
                SelectedTime = job.StartTime.TimeOfDay
            });
        }

        JobEntries = entries;
    }

    public async Task UpdateJobs()
    {
        // Entries the user left alone have equal times and are skipped; a job at 08:00 moved to
        // 09:30 has Initial 08:00 and Updated 09:30, so it is kept. An entry for a job moved in an
        // earlier session also passes, since its times already differ, and is written again with
        // the same values.
        var jobEntries = JobEntries.Where(i => i.UpdatedStartTime != i.InitialStartTime).ToList();

        if (!jobEntries.Any())
        {
            return;
        }

        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        foreach (var jobEntry in jobEntries)
        {
            // Looked up by UniqueId rather than Id; an entry whose job is no longer found is
            // skipped.
            var job = await readContext.Jobs.FirstOrDefaultAsync(i => i.UniqueId == jobEntry.UniqueId);

            if (job == null)
            {
                continue;
            }

            // The with expression copies the record read through the read context, which the write
            // context does not track; Update then marks the copy as modified, so all its columns
            // are written.
            job = job with { StartTime = jobEntry.UpdatedStartTime, InitialStartTime = jobEntry.InitialStartTime };
            writeContext.Update(job);
        }

        // One save at the end, so all changed jobs go out together.
        await writeContext.SaveChangesAsync();
    }

    #endregion

    #region Protected Methods

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
