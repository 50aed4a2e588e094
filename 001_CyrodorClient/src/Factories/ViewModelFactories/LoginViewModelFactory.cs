/*
 * Creates LoginViewModel objects, the widest dependency set among these factories. It carries
 * eight API services (job types, employees, system config, location config, user settings, push
 * notifications, weather and job entries), the telemetry data object, both database context
 * factories and the Android foreground service handler. The constructor captures all twelve
 * dependencies, and GetViewModel forwards them positionally to each new view model, so every login
 * view model shares the same instances.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class LoginViewModelFactory : IViewModelFactory<LoginViewModel>
    {
        private readonly ApiJobTypeService _apiJobTypeService;
        private readonly ApiEmployeeService _apiEmployeeService;
        private readonly ApiSystemConfigService _apiSystemConfigService;
        private readonly ApiLocationBasedConfigService _apiLocationBasedConfigService;
        private readonly ApiUserSettingsService _apiUserSettingsService;
        private readonly ApiPushNotificationService _apiPushNotificationService;
        private readonly ApiWeatherService _apiWeatherService;
        private readonly ApiJobEntryService _apiJobEntryService;
        /// <summary>
        /// Telemetry is an interface from the DTO namespace, passed through without being inspected
        /// here.
        /// </summary>
        private readonly ITelemetryData _telemetryData;
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
        /// <summary>
        /// This handler interface comes from the Android platform namespace, which ties this
        /// factory to code compiled for that platform.
        /// </summary>
        private readonly IForegroundServiceHandler _foregroundServiceHandler;

        /// <summary>
        /// Parameter order here, field assignment and the argument list in GetViewModel must all be
        /// kept in step when a dependency is added or removed. The compiler catches type
        /// mismatches, but not reordering between the two context factories' neighbours if types
        /// coincide.
        /// </summary>
        public LoginViewModelFactory(
            ApiJobTypeService apiJobTypeService,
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

        /// <summary>
        /// Each call constructs a fresh LoginViewModel. No state is kept between calls other than
        /// the twelve shared dependency references.
        /// </summary>
        public LoginViewModel GetViewModel()
        {
            return new LoginViewModel(
                _apiJobTypeService,
                _apiEmployeeService,
                _apiSystemConfigService,
                _apiLocationBasedConfigService,
                _apiUserSettingsService,
                _apiPushNotificationService,
                _apiWeatherService,
                _apiJobEntryService,
                _telemetryData,
                _readContext,
                _writeContext,
                _foregroundServiceHandler);
        }
    }
}
