/*
 * Lists the crew still working on a work order and ends their jobs. GetCrewForJob loads the open
 * jobs for a work order and publishes the matching employees through CrewMembers.
 * RemoveCrewMembers then takes the members flagged IsSelected, stops their open jobs stamped with
 * the device's last known position, and updates each member's job state. It submits the stopped
 * jobs to the API and saves everything through a fresh write context. GetCrewForJob has to run
 * first, because removal works only from the CrewMembers list it fills.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.ViewModels;

public class RemoveCrewModalViewModel(ApiJobSubmissionService apiJobSubmissionService, IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext) : INotifyPropertyChanged
{
    private readonly ApiJobSubmissionService _apiJobSubmissionService = apiJobSubmissionService;
    private readonly IDbContextFactory<CyrodorReadContext> _readContext = readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext = writeContext;
    private bool _isBusy;
    private List<ClientEmployee> _crewMembers = [];
    private int _workOrderId;

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value) return;
            _isBusy = value;
            OnPropertyChanged();
        }
    }

    public int WorkOrderId
    {
        get => _workOrderId;
        set
        {
            if (_workOrderId == value) return;
            _workOrderId = value;
            OnPropertyChanged();
        }
    }

    public List<ClientEmployee> CrewMembers
    {
        get => _crewMembers;
        set
        {
            // Equals on two lists compares references, so assigning the same list instance raises
            // nothing, while a new list with identical contents still notifies.
            if (Equals(_crewMembers, value)) return;
            _crewMembers = value;
            OnPropertyChanged();
        }
    }
    
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    
    public async Task GetCrewForJob(int workOrderId)
    {
        await using var readContext = await _readContext.CreateDbContextAsync();

        // A job counts as active only while it is active or paused. Crew are listed only if
        // their job state is also OnJob.
        var jobList = await readContext.Jobs.Where(i => i.WorkOrderId == workOrderId && (i.Status == JobStatus.Active || i.Status == JobStatus.Paused)).ToListAsync();

        // An empty job list gives an empty id list, and the crew query below then returns no
        // members.
        var crewIds = jobList.Select(i => i.EmployeeId).ToList();

        var crew = await readContext.CrewMembers
            .Where(i => crewIds.Any(id => id == i.Id) && i.JobState == EmployeeState.OnJob)
            .ToListAsync();

        CrewMembers = crew;
    }
    
    public async Task<bool> RemoveCrewMembers()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        // Selection state lives on the ClientEmployee objects loaded by GetCrewForJob, so members
        // never loaded there cannot be removed.
        var selectedEmployees = CrewMembers.Where(i => i.IsSelected).ToList();
            var selectedCrewIds = selectedEmployees.Select(i => i.Id).ToList();

            // Both coordinates are null when no last known location exists, and the stopped jobs
            // then carry null end positions.
            var (latitude, longitude) = await GetLocationData();

            // Open jobs are matched by employee id alone, not by WorkOrderId, so a selected
            // member's active or paused jobs on any work order are stopped.
            var jobsToRemove = await readContext.Jobs.Where(i =>
                selectedCrewIds.Any(id => id == i.EmployeeId) && (i.Status == JobStatus.Active || i.Status == JobStatus.Paused)).ToListAsync();

            var stoppedJobs = new List<ClientJobEntry>();
            var employeesToUpdate = new List<ClientEmployee>();

            jobsToRemove.ForEach(job =>
            {
                job.EndLatitude = latitude;
                job.EndLongitude = longitude;
                stoppedJobs.Add(job.StopJob(false));
            });

            // Employees are staged for update before the API call, so their new job state is saved
            // even if submission fails.
            selectedEmployees.ForEach(emp => employeesToUpdate.Add(emp.UpdateJobState()));

            writeContext.UpdateRange(employeesToUpdate);

            var jobSubResult = false;

            try
            {
                try
                {
                    var submission = await _apiJobSubmissionService.SubmitJobTransaction(new ClientSubmissionEntry
                    {
                        JobEntries = stoppedJobs
                    });
                    writeContext.UpdateRange(stoppedJobs);
                    // The call succeeds only when the API returns as many entries as were sent,
                    // e.g. three stopped jobs with two returned gives false. With no open jobs,
                    // zero equals zero, so the result is true.
                    jobSubResult = submission.JobEntries.Count == stoppedJobs.Count;
                }
                catch (Exception)
                {
                    // Any exception leaves the result false and stores the jobs marked as failed
                    // instead of as submitted.
                    writeContext.UpdateRange(stoppedJobs.Select(i => i.MarkFailedToSubmit()));
                }
            }
            finally
            {
                // Saving sits in finally so that the employee updates and either job variant are
                // persisted whatever the submission outcome. An exception thrown here still
                // propagates to the caller.
                await writeContext.SaveChangesAsync();
            }

            return jobSubResult;
    }
    
    private static async Task<LocationData> GetLocationData()
    {
        var location = await Geolocation.Default.GetLastKnownLocationAsync();

        if (location == null) return new LocationData(null, null);

        // Rounding keeps eight decimal places, e.g. 47.123456789 becomes 47.12345679.
        location.Latitude = Math.Round(location.Latitude, 8);
        location.Longitude = Math.Round(location.Longitude, 8);
            
        return new LocationData(location.Latitude, location.Longitude);
    }
}
