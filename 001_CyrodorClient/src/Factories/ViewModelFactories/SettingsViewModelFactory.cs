/*
 * Builds SettingsViewModel instances that need both context factories, the job submission,
 * employee and user settings API services, and the platform clear-cache handler. The constructor
 * records these six dependencies, and GetViewModel forwards them in the same order to every new
 * view model.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class SettingsViewModelFactory : IViewModelFactory<SettingsViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
        private readonly ApiJobSubmissionService _apiJobSubmissionService;
        private readonly ApiEmployeeService _apiEmployeeService;
        private readonly ApiUserSettingsService _apiUserSettingsService;
        /// <summary>
        /// This handler type comes from the Android platform services namespace, so this factory
        /// depends on that platform layer.
        /// </summary>
        private readonly IClearCacheServiceHandler _clearCacheServiceHandler;

        public SettingsViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext,
            ApiJobSubmissionService apiJobSubmissionService,
            ApiEmployeeService apiEmployeeService,
            ApiUserSettingsService apiUserSettingsService,
            IClearCacheServiceHandler clearCacheServiceHandler)
        {
            _readContext = readContext;
            _writeContext = writeContext;
            _apiJobSubmissionService = apiJobSubmissionService;
            _apiEmployeeService = apiEmployeeService;
            _apiUserSettingsService = apiUserSettingsService;
            _clearCacheServiceHandler = clearCacheServiceHandler;
        }

        /// <summary>
        /// Constructs a fresh view model per call. Reordering these arguments, the fields or the
        /// constructor parameters requires changing all three places together.
        /// </summary>
        public SettingsViewModel GetViewModel()
        {
            return new SettingsViewModel(
                _readContext,
                _writeContext,
                _apiJobSubmissionService,
                _apiEmployeeService,
                _apiUserSettingsService,
                _clearCacheServiceHandler);
        }
    }
}
