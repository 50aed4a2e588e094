/*
 * Runs the device login for a MAUI Android client. It records device details once, verifies the
 * entered employee id with the server, refreshes a series of local tables from remote services,
 * then stores the employee locally and starts foreground services. Login opens one read context
 * and one write context and passes them to most Handle steps. Most of those steps only stage
 * changes, which Login's final SaveChangesAsync commits, but HandleUserSettings,
 * HandlePushNotifications and HandleDispatchData save the shared write context themselves, which
 * also commits whatever earlier steps staged. Steps talk to each other through properties:
 * PhoneNumber feeds verification and telemetry, GeneralConfig feeds HandleJobTypes, and Location
 * and HasEnabledLocationServices feed HandleUserSettings and HandleWeatherData, so the call order
 * in Login matters.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Data.Dtos;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Domain.Models;
using Cyrodor.Domain.Enums;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;
using System.ComponentModel.DataAnnotations;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.ViewModels
{
    public class LoginViewModel : INotifyPropertyChanged
    {
        private readonly ApiJobTypeService _apiJobTypeService;
        private readonly ApiEmployeeService _apiEmployeeService;
        private readonly ApiSystemConfigService _apiSystemConfigService;
        private readonly ApiLocationBasedConfigService _apiLocationBasedConfigService;
        private readonly ApiUserSettingsService _apiUserSettingsService;
        private readonly ApiPushNotificationService _apiPushNotificationService;
        private readonly ApiWeatherService _apiWeatherService;
        private readonly ApiJobEntryService _apiJobEntryService;
        private readonly ITelemetryData _telemetryData;
        /// <summary>
        /// Factories rather than contexts: each method that needs a context creates its own and
        /// disposes it with await using when that method returns.
        /// </summary>
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
        
        /// <summary>
        /// Started only at the end of a full Login, after the local employee record has been
        /// written.
        /// </summary>
        private readonly IForegroundServiceHandler _foregroundServiceHandler;
        
        // Fields
        private int? employeeId;
        private bool isBusy;
        private string busyMessage;
        private bool isAllowingLocationPermission;
        private bool hasEnabledLocationServices;
        /// <summary>
        /// Set by GetDeviceInfoAsync after its device rows are saved, so later Login calls on the
        /// same instance skip saving them again.
        /// </summary>
        private bool isInitialized;
        private string phoneNumber;
        private CyrodorGeneralConfiguration generalConfig;
        private Microsoft.Maui.Devices.Sensors.Location location;

        public event PropertyChangedEventHandler PropertyChanged;

        public LoginViewModel(ApiJobTypeService apiJobTypeService,
            ApiEmployeeService apiEmployeeService,
            ApiSystemConfigService apiSystemConfigService,
            ApiLocationBasedConfigService apiLocationBasedConfigService,
            ApiUserSettingsService apiUserSettingsService,
            ApiPushNotificationService apiPushNotificationService,
            ApiWeatherService apiWeatherService, 
            ApiJobEntryService apiJobEntryService,
            ITelemetryData telemetryData,
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext,
            IForegroundServiceHandler foregroundServiceHandler)
        {
            _apiJobTypeService = apiJobTypeService;
            _apiEmployeeService = apiEmployeeService;
            _apiSystemConfigService = apiSystemConfigService;
            _apiLocationBasedConfigService = apiLocationBasedConfigService;
            _apiUserSettingsService = apiUserSettingsService;
            _apiPushNotificationService = apiPushNotificationService;
            _apiWeatherService = apiWeatherService;
            _apiJobEntryService = apiJobEntryService;
            _telemetryData = telemetryData;
            _readContext = readContext;
            _writeContext = writeContext;
            _foregroundServiceHandler = foregroundServiceHandler;
        }

        #region Public Properties (and/or accessors)

        // MAUI Bindable properties
        public int? EmployeeId
        {
            get => employeeId;
            set
            {
                // Raises PropertyChanged only when the value actually changes, so bindings are not
                // refreshed when the same value is assigned again; the other properties below
                // follow the same pattern.
                if (employeeId != value)
                {
                    employeeId = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged();
                }
            }
        }

        public string BusyMessage
        {
            get => busyMessage;
            set
            {
                if (busyMessage != value)
                {
                    busyMessage = value;
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Indicated whether the user has allowed location permission
        /// </summary>
        public bool IsAllowingLocationPermission
        {
            get => isAllowingLocationPermission;
            set
            {
                if (isAllowingLocationPermission != value)
                {
                    isAllowingLocationPermission = value;
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Indicated whether the user has specified the most accurate location setting
        /// </summary>
        public bool HasEnabledLocationServices
        {
            get => hasEnabledLocationServices;
            set
            {
                if (hasEnabledLocationServices != value)
                {
                    hasEnabledLocationServices = value;
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Has the default data been loaded?
        /// </summary>
        public bool IsInitialized
        {
            get => isInitialized;
            // Only this class or a subclass can set it; GetDeviceInfoAsync sets it only after its
            // save succeeds, so a failed save is retried on the next Login.
            protected set
            {
                if (isInitialized != value)
                {
                    isInitialized = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Phone number of device
        /// </summary>
        public string PhoneNumber
        {
            get => phoneNumber;
            // Written by GetDeviceInfoAsync from the telephony service with any '+' removed; may
            // be an empty string when the device reports no line number.
            protected set
            {
                if (phoneNumber != value)
                {
                    phoneNumber = value;
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// General system configuration
        /// </summary>
        public CyrodorGeneralConfiguration GeneralConfig
        {
            get => generalConfig;
            // Assigned by HandleLocationGeneralConfigs only when the server returns a
            // configuration; otherwise it keeps its earlier value, which is null on a first login.
            set
            {
                if (generalConfig != value)
                {
                    generalConfig = value;
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Current device location
        /// </summary>
        private Microsoft.Maui.Devices.Sensors.Location Location
        {
            get => location;
            set
            {
                if (location != value)
                {
                    location = value;
                    OnPropertyChanged();
                }
            }
        }
        
        #endregion

        #region Methods
        /// <summary>
        /// Returns null when EmployeeId is missing or not positive, when verification throws or
        /// returns null, or when the device is neither a tablet nor a phone. Returns the employee
        /// without saving anything when the phone number does not match. Otherwise it refreshes all
        /// local data, stores the employee and returns it.
        /// </summary>
        public async Task<ClientEmployee> Login()
        {
            // Methods to call on login
            BusyMessage = "Attempting to retrieve employee record...";
            
            // Both contexts live for the whole method and are disposed on every return path,
            // including the early ones.
            await using var readContext = await _readContext.CreateDbContextAsync();
            await using var writeContext = await _writeContext.CreateDbContextAsync();
            
            // Must run before verification, because the phone path sends PhoneNumber and this call
            // is what fills it.
            await GetDeviceInfoAsync();

            // Null and 0 end the login here, before any remote call.
            if (EmployeeId is not > 0)
                return null;

            // Read before HandleCrewDownload clears the crew table. The read context does not see
            // removals staged on the write context, so this row is still found here.
            var storedEmployee = await readContext.CrewMembers.FirstOrDefaultAsync(i => i.Id == EmployeeId);
            ClientEmployee employee = null;

            // Any exception from either verification call is discarded and leaves employee null,
            // which ends Login below.
            try
            {
                // Tablets are verified by employee id alone.
                if (Microsoft.Maui.Devices.DeviceInfo.Current.Idiom == Microsoft.Maui.Devices.DeviceIdiom.Tablet)
                    employee = await _apiEmployeeService.VerifyTabletLogin((int)EmployeeId);
                
                // Phones also send the device line number, which the server can answer with a
                // Mismatch verification state.
                if(Microsoft.Maui.Devices.DeviceInfo.Current.Idiom == Microsoft.Maui.Devices.DeviceIdiom.Phone)                            
                    employee = await _apiEmployeeService.VerifyLogin((int)EmployeeId, PhoneNumber);
            }
            catch (Exception)
            { }

            if (employee is null)
                return null;
            
            // A mismatched phone number is returned without telemetry, data refresh, saving or
            // starting background services.
            if (employee.VerificationState is EmployeeVerificationState.Mismatch)
                return employee;
            
            // Telemetry identity is set before the refresh steps, so anything they report is
            // tagged with this employee and device.
            SetTelemetryData(employee);

            // This step has no catch of its own, so a failure here propagates out of Login before
            // the final save or the start of services.
            await HandleSecurityLocations(employee, readContext, writeContext);
            await HandleLocationTrackConfigs(readContext, writeContext);
            // Must come before HandleJobTypes, which reads the GeneralConfig this step sets.
            await HandleLocationGeneralConfigs(employee.LocationId, readContext, writeContext);
            // A location that cannot be read (permission denied, no location service) counts as
            // none, and Login goes on with the remaining steps.
            await HandleLocationServicesCheck();
            await HandleMtaJobQuestions(employee.LocationId, readContext, writeContext);
            await HandleJobTypes(employee, readContext, writeContext);
            // Runs after the location check because the tracking flag it sends depends on
            // HasEnabledLocationServices. Its save also commits the security locations, configs,
            // questions and job types staged so far.
            await HandleUserSettings(employee.Id, readContext, writeContext);
            await HandlePushNotifications(employee.LocationId, readContext, writeContext);
            // Uses Location set above. When Location is null, reading its coordinates throws, and
            // the step's own catch skips the heat index for this login.
            await HandleWeatherData();
            await HandleDispatchData(employee.LocationId, readContext, writeContext);
            await HandleCrewDownload(employee.Id, readContext, writeContext);
    
            // The value returned by employee.Login() replaces employee and is what gets stored and
            // returned.
            employee = employee.Login();
    
            // The local record read at the start is removed so the newly verified employee takes
            // its place.
            if (storedEmployee is not null)
                writeContext.Remove(storedEmployee);
    
            await writeContext.AddAsync(employee);
            
            // A failed final save is only written to the console; Login still starts services and
            // returns the employee.
            try
            {
                await writeContext.SaveChangesAsync();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            
            // Reached only on the full path, never on the null or Mismatch returns above.
            _foregroundServiceHandler.StartForegroundServices();
            
            return employee;
        }

        /// <summary>
        /// Tablets are identified to telemetry by model name plus Android ID, for example
        /// "&lt;model&gt; Tablet - ID: &lt;android id&gt;". Phones use PhoneNumber. An empty result
        /// becomes "Unknown".
        /// </summary>
        private void SetTelemetryData(ClientEmployee employee)
        {
            var deviceName = string.Empty;
            
            if (Microsoft.Maui.Devices.DeviceInfo.Current.Idiom == Microsoft.Maui.Devices.DeviceIdiom.Tablet)
            {
                deviceName = $"{Microsoft.Maui.Devices.DeviceInfo.Current.Model} Tablet";
            }

            // This local phoneNumber shadows the field of the same name; it feeds only telemetry
            // and does not change PhoneNumber.
            var phoneNumber = !string.IsNullOrEmpty(deviceName)
                ? $"{deviceName} - ID: {Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId)}"
                : PhoneNumber;
            
            _telemetryData.EmployeeId = employee.Id.ToString();
            _telemetryData.PhoneNumber = !string.IsNullOrEmpty(phoneNumber) ? phoneNumber : "Unknown";
        }

        /// <summary>
        /// Replaces every local security location row with the employee's AvailableLocations. It
        /// only stages the changes, which a later save on the shared write context commits.
        /// </summary>
        private async Task HandleSecurityLocations(ClientEmployee employee, CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            BusyMessage = "Handling Location Access Data...";

            var locations = await readContext.SecurityLocations.ToListAsync();

            if (locations.Any())
            {
                writeContext.RemoveRange(locations);
            }

            if (employee.AvailableLocations.Any())
            {
                await writeContext.AddRangeAsync(employee.AvailableLocations);
            }
        }

        /// <summary>
        /// Refreshes the four foreground-service settings named below. Nothing changes locally when
        /// the server returns no configs. When any of the four already exist locally, the server
        /// set is staged as updates; otherwise it is staged as inserts.
        /// </summary>
        private async Task HandleLocationTrackConfigs(CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            try
            {
                BusyMessage = "Attempting to get location configurations...";
                
                var configsToRetrieve = new List<string>()
                {
                    "LocationSubmitInterval", "LocationRequestInterval", "LocationRequestDistance", "JobSubmitInterval"
                };

                // get existing location configs
                var existingConfigs = await readContext.SystemConfig.Where(i => configsToRetrieve.Any(configName => i.Name.Equals(configName))).ToListAsync();
                var foregroundServiceConfigs = await _apiSystemConfigService.GetForegroundServiceConfigAsync();

                if (existingConfigs.Any() && foregroundServiceConfigs.Any())
                {
                    writeContext.UpdateRange(foregroundServiceConfigs);
                }

                if (!existingConfigs.Any() && foregroundServiceConfigs.Any())
                {
                    await writeContext.AddRangeAsync(foregroundServiceConfigs);
                }
            }
            catch (Exception e)
            {
                // ignored
            }
        }
        
        /// <summary>
        /// Replaces the local general configuration for this location with the server's copy, and
        /// also publishes it through GeneralConfig. When the server returns null, the local row
        /// stays and GeneralConfig is left untouched.
        /// </summary>
        private async Task HandleLocationGeneralConfigs(int locationId, CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            try
            {
                var existingConfig =
                    await readContext.GeneralConfigs.FirstOrDefaultAsync(i => i.LocationId == locationId);

                var generalConfig = await _apiSystemConfigService.GetGeneralConfigAsync(locationId);

                if (existingConfig is not null && generalConfig is not null)
                {
                    GeneralConfig = generalConfig;
                    writeContext.Remove(existingConfig);
                    await writeContext.AddAsync(generalConfig);
                }

                if (existingConfig is null && generalConfig is not null)
                {
                    GeneralConfig = generalConfig;
                    await writeContext.AddAsync(generalConfig);
                }
            }
            catch (Exception e)
            {
                // ignored
            }
        }
        
        /// <summary>
        /// GetLastKnownLocationAsync returns a cached fix and can yield null without throwing; a
        /// thrown error, such as a denied permission, is also turned into null. Either way
        /// HasEnabledLocationServices ends up false.
        /// </summary>
        private async Task HandleLocationServicesCheck()
        {
            try
            {
                Location = await Microsoft.Maui.Devices.Sensors.Geolocation.Default.GetLastKnownLocationAsync();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Location = null;
            }
            HasEnabledLocationServices = Location is not null;
        }
        
        /// <summary>
        /// Unlike most steps, local questions for this location are removed even when the server
        /// returns none, so an empty server list clears them.
        /// </summary>
        private async Task HandleMtaJobQuestions(int locationId, CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            try
            {
                var existingQuestions =
                    await readContext.CyrodorJobQuestions.Where(i => i.LocationId == locationId).ToListAsync();

                var questions = await _apiLocationBasedConfigService.GetMtaJobQuestionsByLocation(locationId);

                if (existingQuestions.Any())
                {
                    writeContext.RemoveRange(existingQuestions);
                }

                if (questions.Any())
                {
                    // Each question goes through ParseQuestion, so its local Id is reset for the
                    // store while the server id is kept in MmsQuestionId.
                    var parsedQuestions = questions.Select(ParseQuestion).ToList();

                    await writeContext.AddRangeAsync(parsedQuestions);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        
        private async Task HandleJobTypes(ClientEmployee employee, CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            try
            {
                BusyMessage = "Attempting to get available job information...";
                
                var locationId = employee.LocationId;
                // Snow months come from GeneralConfig only when both months are set on it;
                // otherwise they are fetched from the server.
                var snowMonths = GeneralConfig is not null && GeneralConfig.SnowJobTypesStartMonth.HasValue && GeneralConfig.SnowJobTypesEndMonth.HasValue
                    ? new SnowMonthDto { StartSnowMonth = GeneralConfig.SnowJobTypesStartMonth.Value, EndSnowMonth = GeneralConfig.SnowJobTypesEndMonth.Value }
                    : await _apiSystemConfigService.GetSnowMonthsAsync();

                // The OR lets the season wrap past year end. With start 11 and end 3: December
                // gives 12 >= 11, February gives 2 <= 3, and June satisfies neither, so it is
                // outside the season.
                var isSnowSeason = DateTime.Now.Month >= snowMonths.StartSnowMonth || DateTime.Now.Month <= snowMonths.EndSnowMonth;
                
                var jobTypes = await _apiJobTypeService.GetJobTypesAsync(locationId, isSnowSeason);
                // Local ids are assigned by position in the server list, starting at 1: ["A", "B"]
                // becomes 1 "A" and 2 "B". The same type can therefore get a different id when the
                // server order changes.
                var jobTypeDtos = jobTypes
                    .Select((type, index) => new JobTypeDto { Id = index + 1, JobType = type })
                    .ToList();
                
                var existingJobTypes = await readContext.JobTypes.ToListAsync();
            
                // An empty server list leaves the existing local job types in place.
                if (existingJobTypes.Any() && jobTypeDtos.Any())
                {
                    writeContext.RemoveRange(existingJobTypes);
                    await writeContext.AddRangeAsync(jobTypeDtos);
                }

                if (!existingJobTypes.Any() && jobTypeDtos.Any())
                {
                    await writeContext.AddRangeAsync(jobTypeDtos);
                }
            }
            catch (Exception e)
            {
                // ignored
            }
        }
        
        /// <summary>
        /// Merges the server's settings with local state, sends the result back to the server, then
        /// replaces the single local settings row with it.
        /// </summary>
        private async Task HandleUserSettings(int employeeId, CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            try
            {
                BusyMessage = "Checking for settings preferences...";
                
                // get this employee's user settings
                var settings = await _apiUserSettingsService.GetSettings(employeeId);

                // get local settings
                var existingSettings = await readContext.UserSettings.FirstOrDefaultAsync();

                // Id comes from the server or is 0. DisplayAllCrew is taken from the server, then
                // from local settings, then false. A non-numeric CurrentBuild makes
                // Convert.ToInt32 throw, and the outer catch then skips the whole step.
                var clientSettingsToUpdate = new ClientUserSettings
                {
                    Id = settings?.Id ?? 0,
                    EmployeeId = employeeId,
                    CurrentLoginVersionCode = Convert.ToInt32(Microsoft.Maui.ApplicationModel.VersionTracking.CurrentBuild),
                    CurrentLoginVersionName = Microsoft.Maui.ApplicationModel.VersionTracking.CurrentVersion,
                    IsAllowingLocationTracking = IsAllowingLocationPermission && HasEnabledLocationServices,
                    DisplayAllCrew = settings?.DisplayAllCrew ?? existingSettings?.DisplayAllCrew ?? false
                };
                
                // The server is updated before the local row is replaced, so a failure here leaves
                // local settings unchanged.
                await _apiUserSettingsService.UpdateSettings(clientSettingsToUpdate);
                
                // remove the local
                if (existingSettings is not null)
                    writeContext.Remove(existingSettings);

                await writeContext.AddAsync(clientSettingsToUpdate);
                
                try
                {
                    // Commits everything staged on the shared write context so far, not only the
                    // settings.
                    await writeContext.SaveChangesAsync();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            catch (Exception e)
            {
                // ignored
                Console.WriteLine(e.Message);
            }
        }
        
        private async Task HandlePushNotifications(int locationId, CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            try
            {
                BusyMessage = "Checking for notification settings...";
                
                var updatedNotifications = await _apiPushNotificationService.GetPushNotificationsAsync(locationId);
                var localPushNotifications = await readContext.PushNotifications.ToListAsync();
            
                // Local notifications are replaced only when the server returns some; an empty
                // server list keeps them.
                if (localPushNotifications.Any() && updatedNotifications.Any())
                {
                    writeContext.RemoveRange(localPushNotifications);
                    await writeContext.AddRangeAsync(updatedNotifications);
                }

                if (!localPushNotifications.Any() && updatedNotifications.Any())
                {
                    await writeContext.AddRangeAsync(updatedNotifications);
                }
                
                try
                {
                    // Saves even when nothing new was staged here, which commits any earlier
                    // staged work on the shared context.
                    await writeContext.SaveChangesAsync();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        
        private async Task HandleWeatherData()
        {
            try
            {
                BusyMessage = "Checking for weather data...";
                
                // A two-step lookup: the coordinates give a forecast office id and grid x/y, which
                // then select the gridded weather data.
                var noaaData = await _apiWeatherService.GetNoaaWeatherProperties(Location.Latitude, Location.Longitude);
                var gridX = noaaData.Properties.GetGridXAsInt();
                var gridY = noaaData.Properties.GetGridYAsInt();

                var weather = await _apiWeatherService.GetNoaaWeatherData(noaaData.Properties.GridId, gridX, gridY);

                decimal? heatIndex;
                var heatIndexValues = new List<decimal>();

                // Collects today's heat index readings in Fahrenheit and keeps the highest.
                weather?.Properties.HeatIndex.Values.ForEach(i =>
                {
                    // An entry counts only when its time, converted to the device's local time,
                    // falls on the device's local date.
                    var date = ParseNoaaDate(i?.ValidTime ?? string.Empty).Date;
                    var dateToday = DateTime.Today.Date;

                    if (date != dateToday)
                        return;
                    
                    // Readings are treated as Celsius and converted with F = C * 9 / 5 + 32; for
                    // example, 35 becomes 63 and then 95.
                    var heatIndexC = i?.Value * 9 / 5;
                    var heatIndexF = heatIndexC + 32;
                    heatIndexValues.Add(Convert.ToDecimal(heatIndexF));
                });

                // Null when no reading falls on today's date.
                heatIndex = heatIndexValues.Count == 0 ? null : heatIndexValues.Max();

                var threshold = await _apiSystemConfigService.GetHeatIndexThresholdAsync();

                // A row is written only for a positive heat index. It uses its own write context
                // and is saved at once, independent of Login's shared context.
                if ((heatIndex ?? 0) > 0)
                {
                    await using var writeContext = await _writeContext.CreateDbContextAsync();

                    _telemetryData.HeatIndex = heatIndex.ToString();
                    
                    await writeContext.AddAsync(new HeatIndex()
                    {
                        Id = 0,
                        HeatIndexValue = heatIndex,
                        CreatedDate = DateTime.Today,
                        Threshold = threshold == 0 ? 90 : threshold
                    });
                    await writeContext.SaveChangesAsync();
                }
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        
        /// <summary>
        /// Handles downloading dispatch work orders
        /// </summary>
        /// <param name="locationId"></param>
        /// <param name="readContext"></param>
        /// <param name="writeContext"></param>
        private async Task HandleDispatchData(int locationId, CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            try
            {
                BusyMessage = "Checking for dispatch data...";
                
                // Only work orders in the Active and In Process statuses are requested.
                var statusItems = new List<WorkOrderStatusItem>()
                {
                    new() { Id = (int)WorkOrderStatus.Active, Name = "Active", IsSelected = true },
                    new() { Id = (int)WorkOrderStatus.InProcess, Name = "In Process", IsSelected = true }
                };

                var request = new DispatchWorkOrderRequest()
                {
                    LocationIds = new List<int> { locationId },
                    StatusItems = statusItems,
                    StartDate = DateTime.Today.Date,
                    EndDate = DateTime.Today.AddDays(1).AddMilliseconds(-1),
                    Service = null,
                    Customer = null,
                    CrewForeman = null
                };

                var dispatchWorkOrders = await _apiJobEntryService.GetDispatchWorkOrders(request);

                var existingData = await readContext.DispatchWorkOrders.ToListAsync();
            
                // The local table is cleared whatever the server returns, so the stored work
                // orders always reflect only today's download.
                if (existingData.Any())
                {
                    writeContext.RemoveRange(existingData);
                }

                await writeContext.AddRangeAsync(dispatchWorkOrders);
                await writeContext.SaveChangesAsync();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Removal is staged before the download, so an empty server response leaves the crew table
        /// emptied once Login's final save commits.
        /// </summary>
        private async Task HandleCrewDownload(int employeeId, CyrodorReadContext readContext, CyrodorWriteContext writeContext)
        {
            try
            {
                BusyMessage = "Checking for crew members...";

                // step 1: remove existing team members
                var crewMembers = await readContext.CrewMembers.ToListAsync();
            
                if (crewMembers.Any())
                {
                    writeContext.RemoveRange(crewMembers);
                }
            
                // step 2: download crew members
                var response = await _apiEmployeeService.DownloadCrew(employeeId);

                // An empty list ends the step here.
                if (response?.Count == 0)
                    return;

                await writeContext.AddRangeAsync(response);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        
        /// <summary>
        /// Weather dates are provided as with the utc time then a /HOUR which does not translate to a valid DateTimeOffset, so we need to cut off the date and the / portion
        /// </summary>
        /// <param name="jsonDate"></param>
        /// <returns></returns>
        private DateTime ParseNoaaDate(string jsonDate)
        {
            // Keeps only the timestamp before '/'; the part after it is dropped. An empty input
            // leaves an empty string, which makes Parse throw, and HandleWeatherData's catch then
            // skips the heat index.
            var dateString = jsonDate.Split('/')[0];
            // RoundtripKind keeps the offset that is in the string, and LocalDateTime converts it,
            // so the day comparison in HandleWeatherData uses the device's local date.
            return DateTimeOffset.Parse(dateString, null, System.Globalization.DateTimeStyles.RoundtripKind).LocalDateTime;
        }
        
        /// <summary>
        /// Track is called on every Login, before the IsInitialized check. After that the method
        /// stores phone number, app version and OS version rows once per instance.
        /// </summary>
        private async Task GetDeviceInfoAsync()
        {
            // gets the version number and build number
            Microsoft.Maui.ApplicationModel.VersionTracking.Default.Track();

            if (IsInitialized)
                return;
            
            try
            {
                await using var writeContext = await _writeContext.CreateDbContextAsync();
                
                // gets the line number from device. on rare occasion it can return a value with a '+' which will cause an error
                var androidTelephonyManager = (Android.Telephony.TelephonyManager)Microsoft.Maui.ApplicationModel.Platform.AppContext.GetSystemService(Android.Content.Context.TelephonyService);
                // Falls back to an empty string when the telephony manager or its line number is
                // null.
                PhoneNumber = androidTelephonyManager?.Line1Number ?? "";
                        
                // A number given with a leading '+' is stored as digits only, for example
                // "+1XXXXXXXXXX" becomes "1XXXXXXXXXX".
                if (PhoneNumber.Contains('+'))
                    PhoneNumber = PhoneNumber.Replace("+", string.Empty);

                var records = new List<ClientSystemConfig>
                {
                    new ClientSystemConfig
                    {
                        Name = "PhoneNumber", Value = PhoneNumber, ValueType = "string"
                    },
                    new()
                    {
                        Name = "AppVersionCode",
                        Value = Microsoft.Maui.ApplicationModel.VersionTracking.Default.CurrentBuild,
                        ValueType = "int"
                    },
                    new()
                    {
                        Name = "AppVersionName",
                        Value = Microsoft.Maui.ApplicationModel.VersionTracking.Default.CurrentVersion,
                        ValueType = "string"
                    },
                    new()
                    {
                        Name = "OsVersion",
                        Value = Android.OS.Build.VERSION.Release ?? "",
                        ValueType = "string"
                    }
                };

                // These rows are added as new rows, not merged with existing ones.
                await writeContext.AddRangeAsync(records);
                await writeContext.SaveChangesAsync();
                // Reached only when the save succeeds. PhoneNumber is assigned before the save, so
                // verification can still use it when the save fails.
                IsInitialized = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        
        /// <summary>
        /// Copies a downloaded question and its followup questions for local storage, keeping the downloaded id as the MMS question id
        /// </summary>
        /// <param name="question"></param>
        /// <returns></returns>
        internal static CyrodorJobQuestion ParseQuestion(CyrodorJobQuestion question)
        {
            // A with expression makes a shallow copy of the record, so the downloaded question
            // itself is not changed. For example, a server question with Id 7 becomes a copy with
            // Id 0 and MmsQuestionId 7.
            var parsedQuestion = question with { Id = 0, MmsQuestionId = question.Id };
            // Recurses through the whole followup tree and gives the copy its own new list, so
            // each followup is also reset to Id 0 with its server id kept in MmsQuestionId.
            parsedQuestion.FollowupQuestions = question.FollowupQuestions.Select(ParseQuestion).ToList();
            return parsedQuestion;
        }
        #endregion

        #region Public and Private methods

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, so the setters above can call
            // this without arguments.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
