/*
 * Creates MainPageViewModel instances, giving each the read and write context factories, the
 * location-based config API service and the version API service, all captured once by the
 * constructor.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class MainPageViewModelFactory : IViewModelFactory<MainPageViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
        private readonly ApiLocationBasedConfigService _apiLocationBasedConfigService;
        private readonly ApiVersionService _apiVersionService;

        public MainPageViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext,
            ApiLocationBasedConfigService apiLocationBasedConfigService,
            ApiVersionService apiVersionService)
        {
            _readContext = readContext;
            _writeContext = writeContext;
            _apiLocationBasedConfigService = apiLocationBasedConfigService;
            _apiVersionService = apiVersionService;
        }

        /// <summary>
        /// Returns a new view model every call. The argument order puts the context factories
        /// before the services, matching the field and constructor order in this file.
        /// </summary>
        public MainPageViewModel GetViewModel()
        {
            return new MainPageViewModel(
                _readContext,
                _writeContext,
                _apiLocationBasedConfigService,
                _apiVersionService);
        }
    }
}
