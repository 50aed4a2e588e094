/*
 * Decides which selected crew members still owe today's heat-stress acknowledgement. It checks
 * several sources in turn: today's stored heat index, a live weather lookup at the device location
 * (saved when positive), the acknowledgement API, the last week of tracking rows, an
 * excluded-location check and finally the calendar season. The first source that gives a clear
 * answer decides the result. Reads and writes go through separate context factories, and each call
 * creates its own short-lived contexts.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models.Weather;
using Cyrodor.Domain.Enums;
using System.Globalization;

namespace Cyrodor.Client.Services;
public class GetEmployeesNeedingHeatStressService(IDbContextFactory<CyrodorWriteContext> writeContext, 
    IDbContextFactory<CyrodorReadContext> readContext, 
    ITelemetryData telemetryData,
    ApiWeatherService apiWeatherService,
    ApiSystemConfigService apiSystemConfigService,
    ApiHeatStressAcknowledgementService apiHeatStressAcknowledgementService)
{
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext = writeContext;
    private readonly IDbContextFactory<CyrodorReadContext> _readContext = readContext;
    private readonly ITelemetryData _telemetryData = telemetryData;
    private readonly ApiWeatherService _apiWeatherService = apiWeatherService;
    private readonly ApiSystemConfigService _apiSystemConfigService = apiSystemConfigService;
    private readonly ApiHeatStressAcknowledgementService _apiHeatStressAcknowledgementService = apiHeatStressAcknowledgementService;

    public async Task<List<Data.Models.ClientEmployee>> GetEmployeesRequiringHeatAcknowledgement(List<Data.Models.ClientEmployee> crewMembers)
    {
        await using var readDbContext = await _readContext.CreateDbContextAsync();
     
        var today = DateTime.Today.Date;

        var currentHeatIndexData = await readDbContext.HeatIndexData
            .FirstOrDefaultAsync(i => i.CreatedDate!.Value.Date == today.Date);

        // A null record or a zero or negative value counts as not stored, so such a record cannot
        // rule out an alert.
        var hasCurrentAlertsBeenStored = currentHeatIndexData?.HeatIndexValue > 0;
        // With no record for today, the heat is assumed to be above the threshold until a later
        // check shows otherwise.
        var isAboveThreshold = currentHeatIndexData == null || (currentHeatIndexData.HeatIndexValue >= currentHeatIndexData.Threshold);

        var selectedCrewIds = crewMembers.Where(i => i.IsSelected).Select(i => i.Id).ToList();
        var selectedCrewMembers = await readDbContext.CrewMembers.Where(i => selectedCrewIds.Contains(i.Id)).ToListAsync();
        
        // Members who have already acknowledged today are dropped. The database rows are used
        // rather than the passed-in objects, so acknowledgement dates are current.
        var activeSelectedCrewMembers = selectedCrewMembers.Where(i => i.LastHeatStressAcknowledgement?.Date < today || i.LastHeatStressAcknowledgement == null).ToList();

        // if no crew selected or it's not above threshold, return empty
        if (activeSelectedCrewMembers.Count == 0 || (!isAboveThreshold && hasCurrentAlertsBeenStored))
        {
            return [];
        }

        // A non-positive record is discarded so that the weather lookup below runs instead of
        // trusting it.
        if (!hasCurrentAlertsBeenStored)
        {
            currentHeatIndexData = null;
        }

        if (currentHeatIndexData is not null && currentHeatIndexData.HeatIndexValue >= currentHeatIndexData.Threshold)
        {
            return activeSelectedCrewMembers;
        }       

        // use the weather api to fetch the data and store it
        var weatherData = await FetchWeatherData();

        // Only positive readings are saved, which keeps the checks at 35 and 54 from ever reusing
        // a zero reading on a later call.
        if (weatherData is not null && weatherData.HeatIndexValue > decimal.Zero)
        {
            //store new value in the database
            await using var writeDbContext = await _writeContext.CreateDbContextAsync();
            
            await writeDbContext.AddAsync(weatherData);
            await writeDbContext.SaveChangesAsync();
        }

        // A negative reading is not saved but still decides the result here. A null or zero
        // reading, or a failed fetch, falls through to the remaining checks.
        if (weatherData is not null && weatherData.HeatIndexValue.GetValueOrDefault() != decimal.Zero)
        {
            return weatherData.HeatIndexValue >= weatherData.Threshold ? activeSelectedCrewMembers : [];
        }

        var results = await _apiHeatStressAcknowledgementService.CheckHeatStressAcknowledgements(selectedCrewIds);
        // Falls back to 90 when there is no weather data. Zero-threshold config values are already
        // mapped to 90 during the fetch.
        var threshold = weatherData?.Threshold ?? 90;

        if (results.Any(i => i.Results.Any(result =>
            (result.Status == HeatStressStatus.NotAcknowledged || result.Status == HeatStressStatus.NoInformation) && result.HeatIndex >= threshold)))
        {
            return activeSelectedCrewMembers;
        }

        var heatStressTracking = await readDbContext.HeatStressTracking
            .Where(i => selectedCrewIds.Contains(i.EmployeeId) && i.Date >= today.AddDays(-7))
            .ToListAsync();

        // Recent tracking rules out an alert only when rows exist, none reaches the threshold and
        // at least one is non-zero. For example, readings of 85 and 0 against a threshold of 90
        // return empty, while readings that are all zero continue to the next checks.
        if (heatStressTracking.Count > 0 &&
            !(heatStressTracking.Any(i => i.HeatIndex >= threshold) || heatStressTracking.All(i => i.HeatIndex == decimal.Zero)))
        {
            return [];
        }

        //If the logged in employee belongs to an excluded location, then return an empty list.
        if ((await readDbContext.CrewMembers.FirstAsync(i => i.IsLoggedIn)).LocationId is (int)CyrodorLocation.AntigoWI or (int)CyrodorLocation.WausauWI)
        {
            return [];
        }

        // May through October inclusive counts as the season in which acknowledgement is required
        // when nothing else decided.
        var month = DateTime.Now.Month;
        var inSeason = month >= 5 && month <= 10;

        return inSeason ? activeSelectedCrewMembers : [];
    }

        
        /// <summary>
        /// Returns null when no location or grid cell is available, or when any step throws.
        /// Otherwise it returns today's highest forecast heat index in Fahrenheit, or a null value
        /// when the forecast has no points for today.
        /// </summary>
        private async Task<HeatIndex?> FetchWeatherData()
        {   
            try
            {
                var currentLocation = await Geolocation.GetLastKnownLocationAsync();
                
                if (currentLocation is null) return null; // if we can't find a location, just vibe out

                var weatherProperties = await _apiWeatherService.GetNoaaWeatherProperties(currentLocation.Latitude, currentLocation.Longitude);
                var gridX = weatherProperties?.Properties.GetGridXAsInt();
                var gridY = weatherProperties?.Properties.GetGridYAsInt();
            
                if (gridX == null || gridY == null) return null;
            
                var weatherData = await _apiWeatherService.GetNoaaWeatherData(weatherProperties?.Properties.GridId, gridX.Value, gridY.Value);

                var heatIndexValues = new List<decimal>();
                weatherData?.Properties.HeatIndex.Values.ForEach(i =>
                {
                    var dateTime = ParseNoaaDate(i?.ValidTime ?? string.Empty);
                    if (dateTime.Date != DateTime.Today) return;
                    var value = i?.Value;
                    // Converts each Celsius reading to Fahrenheit, so 35 gives 35 × 9 / 5 + 32 =
                    // 95.
                    var fahrenheit = (((value * 9) /5 ) + 32);
                
                    heatIndexValues.Add(Convert.ToDecimal(fahrenheit));

                });

                var maxHeatIndexValue = heatIndexValues.Count == 0 ? (decimal?)null : heatIndexValues.Max();
                

                var threshold = await _apiSystemConfigService.GetHeatIndexThresholdAsync();
                // The telemetry gets an empty string when there are no values for today.
                _telemetryData.HeatIndex = maxHeatIndexValue.ToString();
                return new HeatIndex { Id = 0, HeatIndexValue = maxHeatIndexValue, CreatedDate = DateTime.Today, Threshold = threshold == decimal.Zero ? 90 : threshold };
              
            }
            catch(Exception ex) 
            {
            Console.WriteLine(ex.Message);
            return null;

            }
        }

        /// <summary>
        /// Valid times are intervals written as a start, a slash and a duration. Only the start is
        /// parsed, then converted to local time so it can be compared with today's date.
        /// </summary>
        private DateTime ParseNoaaDate(string jsonDate) 
            => DateTimeOffset.Parse(jsonDate.Split('/')[0], null, DateTimeStyles.RoundtripKind).LocalDateTime;
}
