/*
 * Keeps a bindable list of active and paused jobs, grouped by work order, loaded through
 * short-lived read contexts. Construction starts an unawaited initialization that fills the list.
 * It then fetches missing customer and service text from the API service by work order id, saves
 * it through a write context and reloads the list. GetCrewForJob separately resolves the on-job
 * crew of one work order.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.ViewModels;

public class ManageJobViewModel : INotifyPropertyChanged
{
    private readonly ApiJobEntryService _apiJobEntryService;
    /// <summary>
    /// The same collection instance is kept for its lifetime and is cleared and refilled in place,
    /// so bound views keep their subscription.
    /// </summary>
    private readonly ObservableCollection<AggregatedJobData> _activeJobs =
        new ObservableCollection<AggregatedJobData>();

    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private bool _isBusy;

    public ManageJobViewModel(
        ApiJobEntryService apiJobEntryService,
        IDbContextFactory<CyrodorReadContext> readContext,
        IDbContextFactory<CyrodorWriteContext> writeContext
    )
    {
        _apiJobEntryService = apiJobEntryService;
        _readContext = readContext;
        _writeContext = writeContext;
        // Fire-and-forget: the constructor returns before loading finishes, and exceptions from
        // InitAsync are not observed here.
        _ = InitAsync();
    }

    public ObservableCollection<AggregatedJobData> ActiveJobs
    {
        get => _activeJobs;

        init
        {
            // Equals on collections compares references, so assigning the current instance raises
            // no notification.
            if (Equals(_activeJobs, value))
                return;
            _activeJobs = value;
            OnPropertyChanged(nameof(ActiveJobs));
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


    public event PropertyChangedEventHandler? PropertyChanged;

    private async Task InitAsync()
    {
        await RefreshJobsAsync();
        // Runs after the first refresh so the list shows stored data before the slower API round
        // trip, which triggers a second refresh if it changes anything.
        await GetAdditionalJobInfo();
    }

    private async Task GetAdditionalJobInfo()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        var jobs = await readContext
            .Jobs.Where(i =>
                i.Status == JobStatus.Active
                || i.Status == JobStatus.Paused
            )
            .ToListAsync();

        // Skips the API call and the database write entirely when every active or paused job
        // already has both values.
        if (jobs.Any(i => i.Customer == null || i.Service == null))
        {
            var jobsMissingInfo = jobs
                .Where(i => i.Customer == null || i.Service == null)
                .ToList();
            // One work order can span several job rows, one per employee, so the same id may
            // appear more than once here.
            var workOrderIds = jobsMissingInfo.Select(i => i.WorkOrderId).ToList();
            var jobsInfo = await _apiJobEntryService.GetAdditionalJobInfo(workOrderIds);

            jobsMissingInfo.ForEach(job =>
            {
                var jobInfo = jobsInfo.FirstOrDefault(i => i.WorkOrderId == job.WorkOrderId);
                // Placeholders are persisted when the API returns no match, so those jobs are not
                // queried again on later starts.
                job.Customer = jobInfo?.Customer ?? "NO CUSTOMER FOUND";
                job.Service = jobInfo?.Service ?? "NO SERVICE FOUND";
            });

            // The jobs were loaded by the read context, so UpdateRange attaches them to the write
            // context and marks them modified before saving.
            writeContext.UpdateRange(jobsMissingInfo);
            await writeContext.SaveChangesAsync();
            await RefreshJobsAsync();
        }
    }

    public async Task<List<ClientEmployee>> GetCrewForJob(int workOrderId)
    {
        await using var readContext = await _readContext.CreateDbContextAsync();

        var jobs = await readContext
            .Jobs.Where(i =>
                i.WorkOrderId == workOrderId
                && (i.Status == JobStatus.Active || i.Status == JobStatus.Paused)
            )
            .ToListAsync();

        // Each job row carries one employee, so the crew is the set of employee ids across the
        // work order's rows.
        var crewIds = jobs.Select(i => i.EmployeeId).ToList();

        var crewMembers = await readContext
            .CrewMembers.Where(i =>
                crewIds.Any(id => id == i.Id) && i.JobState == EmployeeState.OnJob
            )
            .ToListAsync();

        return crewMembers;
    }

    public async Task RefreshJobsAsync()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();

        // E.g. rows (WO 7, emp 1), (WO 7, emp 2), (WO 9, emp 3) give two entries, WO 7 with
        // EmployeeIds [1, 2]. Customer, service, status and type come from the group's first row.
        ActiveJobs.Clear();
        (await readContext
                .Jobs.Where(i =>
                    i.Status == JobStatus.Active
                    || i.Status == JobStatus.Paused
                )
                .ToListAsync())
            .GroupBy(i => i.WorkOrderId)
            .Select(group => new AggregatedJobData
            {
                WorkOrderId = group.First().WorkOrderId,
                Customer = group.First().Customer ?? "NO CUSTOMER FOUND",
                Service = group.First().Service ?? "NO SERVICE FOUND",
                EmployeeIds = group.Select(i => i.EmployeeId).ToList(),
                Status = group.First().Status,
                Type = group.First().Type,
            })
            .ToList()
            .ForEach(job => ActiveJobs.Add(job));
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
