/*
 * Backs a modal that adds locally stored off-job crew members to the active job of one work order.
 * The constructor starts InitAsync without awaiting it, so CrewMembers stays empty until that load
 * finishes; the view then sets IsSelected on those entries.
 * GetEmployeesRequiringHeatAcknowledgement hands the loaded list to a separate service.
 * AddCrewMembers re-reads the selected rows, stores job entries and updated crew states locally,
 * and then submits the entries to the server. WorkOrderId must be set before AddCrewMembers runs,
 * since it picks the job.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Services;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace Cyrodor.Client.ViewModels;

public class AddCrewModalViewModel : INotifyPropertyChanged
{
    private readonly ApiJobSubmissionService _apiJobSubmissionService;
    private readonly GetEmployeesNeedingHeatStressService _getEmployeesNeedingHeatStressService;
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private bool _isBusy;
    private int _workOrderId;
    private List<ClientEmployee> _crewMembers = [];

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value) {
                    return;
                }

            _isBusy = value;
            OnPropertyChanged();
        }
    }

    public int WorkOrderId
    {
        get => _workOrderId;
        set
        {
            if (_workOrderId == value) {
                    return;
                }

            _workOrderId = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Assigning a different list raises the change; changing the existing list, such as setting
    /// IsSelected on an entry, raises nothing.
    /// </summary>
    public List<ClientEmployee> CrewMembers
    {
        get => _crewMembers;
        set
        {
            if (Equals(_crewMembers, value)) {
                    return;
                }

            _crewMembers = value;
            OnPropertyChanged();
        }
    }


    public AddCrewModalViewModel(ApiJobSubmissionService apiJobSubmissionService,
        GetEmployeesNeedingHeatStressService getEmployeesNeedingHeatStressService,
        IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext)
    {
        _apiJobSubmissionService = apiJobSubmissionService;
        _getEmployeesNeedingHeatStressService = getEmployeesNeedingHeatStressService;
        _readContext = readContext;
        _writeContext = writeContext;
        InitAsync();
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public async Task InitAsync()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        try
        {
            // Only crew members whose JobState is OffJob are offered.
            CrewMembers = await readContext.CrewMembers.Where(i => i.JobState == EmployeeState.OffJob)
                .ToListAsync();
        }
        finally
        {
            await readContext.DisposeAsync();
        }
    }

    /// <summary>
    /// Returns true only when the server answers with as many job entries as were sent. A failure
    /// during submission returns false but leaves the local changes saved. Exceptions thrown before
    /// the save, such as finding no active or paused job, reach the caller.
    /// </summary>
    public async Task<bool> AddCrewMembers()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();
        try
        {
            var selectedIds = CrewMembers.Where(i => i.IsSelected).Select(i => i.Id).ToList();
            // Read again: an acknowledgement stored since the list was loaded has stamped the rows.
            var selectedCrew = await readContext.CrewMembers.Where(i => selectedIds.Contains(i.Id)).ToListAsync();

            var locationData = await GetLocationData();

            // The logged-in user may be missing, in which case null is passed as its id.
            var loggedInUser =
                await readContext.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);

            // FirstAsync throws InvalidOperationException when no job for WorkOrderId is in Active
            // or Paused status.
            var activeJob =
                await readContext.Jobs.FirstAsync(i =>
                    i.WorkOrderId == WorkOrderId && (i.Status == JobStatus.Active || i.Status == JobStatus.Paused));

            // The entries are built from the active job, the freshly read crew rows, the location
            // and the user id, and the same list is both saved and submitted.
            var jobs = ClientJobEntry.AddCrewMember(
                activeJob,
                selectedCrew,
                locationData,
                loggedInUser?.Id);

            // UpdateJobState returns the employee to store; the returned objects, not
            // selectedCrew, are the ones written as updates.
            var updatedCrew = new List<ClientEmployee>();

            selectedCrew.ForEach(emp => { updatedCrew.Add(emp.UpdateJobState()); });


            // Crew updates and new job entries share one SaveChangesAsync, so both are stored
            // together before any network call.
            writeContext.UpdateRange(updatedCrew);
            await writeContext.AddRangeAsync(jobs);
            await writeContext.SaveChangesAsync();

            try
            {
                var response = await _apiJobSubmissionService.SubmitJobTransaction(
                    new ClientSubmissionEntry
                    {
                        JobEntries = jobs
                    });

                // Example: sending three entries and getting three back gives true; getting two
                // back gives false.
                return response.JobEntries.Count == jobs.Count;
            }
            catch (Exception) { }

            return false;
        }
        finally
        {
            await readContext.DisposeAsync();
            await writeContext.DisposeAsync();
        }
    }

    /// <summary>
    /// Uses the last cached position rather than a fresh fix; with none cached, both coordinates
    /// are null.
    /// </summary>
    private static async Task<LocationData> GetLocationData()
    {
        var loc = await Geolocation.GetLastKnownLocationAsync();

        if (loc == null) {
                return new LocationData(null, null);
            }

        // Rounds to eight decimal places, so a latitude of 12.3456789012 is stored as 12.3456789.
        loc.Latitude = Math.Round(loc.Latitude, 8);
        loc.Longitude = Math.Round(loc.Longitude, 8);
        return new LocationData(loc?.Latitude, loc?.Longitude);
    }

    /// <summary>
    /// Checks all loaded crew members, not just the selected ones. IsBusy is set for the duration,
    /// and any failure returns the selected members, to be safe.
    /// </summary>
    public async Task<List<ClientEmployee>> GetEmployeesRequiringHeatAcknowledgement()
    {
        IsBusy = true;
        try
        {
            return await _getEmployeesNeedingHeatStressService.GetEmployeesRequiringHeatAcknowledgement(CrewMembers);
        }
        catch
        {
            return CrewMembers.Where(i => i.IsSelected).ToList();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
