/*
 * Backs a confirmation modal that pauses or resumes the open job entries of one work order; a
 * caller sets Action and WorkOrderId, then calls UpdateJobState. Pausing reads the matching
 * entries through a read context and saves the paused entries through a separate write context.
 * Resuming may first run a heat-stress check. That check compares today's stored heat index, or
 * one built from NOAA forecast data and a configured threshold, with each crew member's last
 * acknowledgement, and returns the crew who must acknowledge instead of resuming. Otherwise each
 * paused entry is split into an updated old entry and a new one, both are submitted to the API and
 * saved locally.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Data.Models.Weather;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.ViewModels;

public class UpdateJobStatusConfirmModalViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    
    
    /// <summary>
    /// Each operation creates its own read and write contexts from these factories and disposes
    /// them when it ends, so no context outlives one call.
    /// </summary>
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private readonly ApiJobSubmissionService _apiJobSubmissionService;
    private readonly ApiWeatherService _apiWeatherService;
    private readonly ApiSystemConfigService _apiSystemConfigService;
    
    public UpdateJobStatusConfirmModalViewModel(IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext, ApiJobSubmissionService apiJobSubmissionService, ApiWeatherService apiWeatherService, ApiSystemConfigService apiSystemConfigService)
    {
        _writeContext = writeContext;
        _readContext = readContext;
        _apiJobSubmissionService = apiJobSubmissionService;
        _apiWeatherService = apiWeatherService;
        _apiSystemConfigService = apiSystemConfigService;
    }
    
    private bool _isBusy;
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            // The equality guard keeps PropertyChanged from firing when the same value is set
            // again.
            if (_isBusy == value) return;
            _isBusy = value;
            OnPropertyChanged();
        }
    }

    private int _workOrderId;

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

    private JobStatusAction _action;

    public JobStatusAction Action
    {
        get => _action;
        set
        {
            if (_action == value) return;
            _action = value;
            // ActionMessage is computed from Action, so bound views are told it changed too.
            OnPropertyChanged(nameof(ActionMessage));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The enum's name is placed in the text, so Pause gives "Are you sure you want to Pause this
    /// job?".
    /// </summary>
    public string ActionMessage => "Are you sure you want to " + Action + " this job?";
    
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public async Task<List<ClientEmployee>> UpdateJobState()
    {
        // A pause always returns an empty list; only a resume can return crew who must
        // acknowledge. None and any other value throw ArgumentOutOfRangeException.
        switch (Action)
        {
            case JobStatusAction.Pause:
                await PauseJob(WorkOrderId);
                return [];
            case JobStatusAction.Resume:
                return await ResumeJob(WorkOrderId);
            case JobStatusAction.None:
                throw new ArgumentOutOfRangeException();
            default: throw new ArgumentOutOfRangeException();
        }
    }
    
    public async Task PauseJob(int workOrderId)
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();
        var locationData = await GetLocationData();
        // Only entries that are not already paused and have no EndTime are paused; finished
        // entries of the work order are left alone.
        var jobsToPause = await readContext.Jobs.Where(i => i.Status != JobStatus.Paused && i.WorkOrderId == workOrderId && i.EndTime == null).ToListAsync();
        var pausedJobs = new List<ClientJobEntry>();
        jobsToPause.ForEach((ClientJobEntry job) =>
        {
            pausedJobs.Add(job.PauseJob(locationData));
        });
        // The entries were loaded by the read context, so UpdateRange attaches them to the write
        // context as modified before the save.
        writeContext.UpdateRange(pausedJobs);
        await writeContext.SaveChangesAsync();
    }
    
    public async Task<List<ClientEmployee>> ResumeJob(int workOrderId)
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        var locationData = await GetLocationData();
        
        // Every paused entry of the work order is resumed, whatever its EndTime.
        var jobs = await readContext.Jobs
            .Where(i => i.Status == JobStatus.Paused && i.WorkOrderId == workOrderId)
            .ToListAsync();
        
        List<ClientEmployee> employeesRequiringAcknowledgement = [];
        
        var oldJobs = new List<ClientJobEntry>();
        var newJobs = new List<ClientJobEntry>();
        var today = DateTime.Today.Date;

        // Only a resume of jobs paused before today goes through the heat-stress check; a pause
        // and resume on the same day skips it. An entry of crew added while the job was paused
        // has no PauseTime of its own and does not count.
        if (jobs.Any(i => i.PauseTime?.Date < today.Date))
        {
            // Each employee is loaded once, even when several entries belong to them.
            var empIds = jobs.Select(i => i.EmployeeId).Distinct().ToList();
            
            var employees = await readContext.CrewMembers
                .Where(i => empIds
                .Contains(i.Id))
                .ToListAsync();

            // Takes the first heat index record whose CreatedDate falls on today's date.
            var heatIndexWarning = await readContext.HeatIndexData
                .FirstOrDefaultAsync(i => ((DateTime)i.CreatedDate).Date == today.Date);

            // With no record for today this is true, so the check goes on to fetch weather data
            // instead of skipping.
            var heatIndexIsHigherThanThreshold = heatIndexWarning == null || heatIndexWarning.HeatIndexValue >= heatIndexWarning.Threshold;
            
            // A crew member counts as needing acknowledgement if they never acknowledged or last
            // did so before today.
            var employeeRequiresAcknowledgement = employees.Where(i => !i.LastHeatStressAcknowledgement.HasValue || i.LastHeatStressAcknowledgement.Value.Date < today).ToList();
            
            
            // When someone must acknowledge, the method returns them without resuming or saving any
            // job; when the list ends up empty, the resume goes on below.
            if (employeeRequiresAcknowledgement.Any() && heatIndexIsHigherThanThreshold)
            {
                if (heatIndexWarning != null)
                {
                    employeesRequiringAcknowledgement = employeeRequiresAcknowledgement;
                }   
                else
                {
                    // When the fetch fails or yields no data, the fallback below decides by the
                    // logged-in crew member's location and the month.
                    var heatIndex = await HandleWeatherData();
                    if (heatIndex == null)
                    {
                        // FirstAsync throws when no crew member has IsLoggedIn set.
                        var currentEmployee = await readContext.CrewMembers.FirstAsync(i => i.IsLoggedIn);
                        var locationId = currentEmployee.LocationId;
                        bool isWi;
                    
                        if (locationId == (int)CyrodorLocation.AntigoWI || locationId == (int)CyrodorLocation.WausauWI)
                        {
                            isWi = true;
                        }
                        else
                        {
                            isWi = false;
                        }

                        // Check if the employee location is wisconsin, if it is, don't make employees need to acknowledge heat stress
                        if (isWi)
                        {
                            employeesRequiringAcknowledgement = [];
                        }
                        else
                        {
                            //Check if the current month is May- October, if it is check if employees need to acknowledge heat stress
                            var month = DateTime.Now.Month;
                            if (month >= 5 && month <= 10)
                            {
                                employeesRequiringAcknowledgement = employeeRequiresAcknowledgement;
                            }
                            else
                            {
                                employeesRequiringAcknowledgement = [];
                            }
                        }
                    }
                    else if(heatIndex.HeatIndexValue >= heatIndex.Threshold)
                    {
                        employeesRequiringAcknowledgement = employeeRequiresAcknowledgement;
                    }
                }

                // The list is only ever set to a non-empty list here or to an empty one, so the
                // return after the save below always yields an empty list.
                if (employeesRequiringAcknowledgement.Any())
                    return employeesRequiringAcknowledgement;
            }
        }
            
        // ResumeJob returns a pair: the first item is kept as the updated old entry, the second is
        // a new entry to be inserted.
        jobs.ForEach((ClientJobEntry job) =>
        {
            (ClientJobEntry, ClientJobEntry) resumed = job.ResumeJob(locationData);
            ClientJobEntry oldJob = resumed.Item1;
            ClientJobEntry newJob = resumed.Item2;
            oldJobs.Add(oldJob);
            newJobs.Add(newJob);
        });
        writeContext.UpdateRange(oldJobs);
        
        await writeContext.AddRangeAsync(newJobs);
        // Old and new entries are submitted together in one transaction.
        List<ClientJobEntry> newJobsToSubmit = oldJobs.Concat(newJobs).ToList();
        
        //Mark the old jobs for resubmission if the submission was a failure 
        try
        {
            IsBusy = true;
            await _apiJobSubmissionService.SubmitJobTransaction(new ClientSubmissionEntry { JobEntries = newJobsToSubmit });
        }
        catch (Exception e)
        {
            // Only the old entries are flagged. They are still tracked as modified, so the flag is
            // written by the save in the finally block.
            foreach (var job in oldJobs)
            {
                job.FailedToSubmit = true;
            }
            
        }
        finally
        {
            // The local save runs whether the submission succeeded or threw, and IsBusy is cleared
            // after it.
            await writeContext.SaveChangesAsync();
            IsBusy = false;
        }

        return employeesRequiringAcknowledgement;

    }

    private static async Task<LocationData> GetLocationData()
    {
        // A null location gives LocationData with both coordinates null, and the entries are still
        // paused or resumed.
        var location = await Geolocation.GetLastKnownLocationAsync();
        if (location == null)
        {
            return new LocationData(null, null);
        }
        // Round the latitude and longitude to 8 decimal places max
        location.Latitude = Math.Round(location.Latitude, 8);
        // For example, a latitude of 44.123456789 is stored as 44.12345679.
        location.Longitude = Math.Round(location.Longitude, 8);
        return new LocationData(location.Latitude, location.Longitude);
    }

    private async Task<HeatIndex?> HandleWeatherData()
    {
        try
        {
            // IsBusy stays true for the whole fetch; the finally block clears it on every return
            // path, including the early null returns.
            IsBusy = true;
            // 1. DETERMINE HEAT INDEX
            var location = await Geolocation.GetLastKnownLocationAsync();
            if (location == null)
            {
                return null;
            };

            //Call api to call NOAA api and getGrid
            var weatherProperties =
                await _apiWeatherService.GetNoaaWeatherProperties(location.Latitude, location.Longitude);

            // A null response makes both grid values null, so the method returns null before the
            // second request.
            var gridX = weatherProperties?.Properties.GetGridXAsInt();
            var gridY = weatherProperties?.Properties.GetGridYAsInt();

            if (gridX == null || gridY == null)
            {
                return null;
            }

            var noaaWeatherData = await _apiWeatherService.GetNoaaWeatherData(weatherProperties?.Properties.GridId, gridX.Value, gridY.Value);

            var heatIndexValues = new List<decimal>();

            // Only readings whose valid time falls on today's local date are kept. If the data is
            // null, nothing is added.
            noaaWeatherData?.Properties.HeatIndex.Values.ForEach(i =>
            {
                DateTime validTime = ParseNoaaDate(i?.ValidTime ?? String.Empty);
                if (validTime.Date != DateTime.Today)
                {
                    return;
                }

                double? celsius = i?.Value;
                // NOAA heat index values are Celsius; 32 °C becomes 32 * 9 / 5 + 32 = 89.6 °F.
                double? fahrenheit = (celsius * 9 / 5) + 32;

                heatIndexValues.Add(Convert.ToDecimal(fahrenheit));
            });

            // Max throws on an empty list, which the catch below turns into a null result.
            var maxHeat = heatIndexValues.Max();

            // A threshold of 0 from the config service is replaced by 90 below, so a reading of
            // 89.6 would stay under it.
            var heatThreshold = await _apiSystemConfigService.GetHeatIndexThresholdAsync();

            return new HeatIndex()
            {
                Id = 0,
                HeatIndexValue = maxHeat,
                CreatedDate = DateTime.Today,
                Threshold = heatThreshold == 0 ? 90 : heatThreshold,
            };
        }
        catch (Exception e)
        {
            // Any failure, including a bad date string or a failed request, is written to the
            // console and ends in a null result.
            Console.WriteLine(e.Message);
            // Return null so the app will handle the heat stress acknowledgement properly
            return null;
        }
        finally
        {
            IsBusy = false;
        }
    }

    
    
    /// <summary>
    /// Only the part before the first '/' is parsed; the duration after it is dropped.
    /// </summary>
    private DateTime ParseNoaaDate(string jsonDate)
    {
        // Converts this -> to this (2025-04-03T07:00:00-05:00/PT1H) -> 2025-04-03T07:00:00-05:00
        var dateString = jsonDate.Split('/')[0];
        // The reading's time is converted from its own offset to the device's local time.
        return DateTimeOffset.Parse(dateString, null, DateTimeStyles.RoundtripKind).LocalDateTime;
    }
}
