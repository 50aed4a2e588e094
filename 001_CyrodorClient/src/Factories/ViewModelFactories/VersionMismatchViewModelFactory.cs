/*
 * Builds a new VersionMismatchViewModel on each call from the read context factory and the
 * location-based config API service, which are injected once.
 */
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class VersionMismatchViewModelFactory : IViewModelFactory<VersionMismatchViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly ApiLocationBasedConfigService _apiLocationBasedConfigService;

        public VersionMismatchViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            ApiLocationBasedConfigService apiLocationBasedConfigService)
        {
            _readContext = readContext;
            _apiLocationBasedConfigService = apiLocationBasedConfigService;
        }

        public VersionMismatchViewModel GetViewModel()
        {
            // Only the read context factory is passed on, so this view model gets no write
            // context.
            return new VersionMismatchViewModel(_readContext, _apiLocationBasedConfigService);
        }
    }
}
