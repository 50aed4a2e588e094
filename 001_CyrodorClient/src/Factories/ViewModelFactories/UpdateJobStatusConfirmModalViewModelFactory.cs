/*
 * Builds a new UpdateJobStatusConfirmModalViewModel on each call. It passes on the read and write
 * database context factories and three API services, all received once through the constructor.
 * ViewModelFactory finds this class by its generic interface.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class UpdateJobStatusConfirmModalViewModelFactory : IViewModelFactory<UpdateJobStatusConfirmModalViewModel>
    {
        /// <summary>
        /// Factories rather than contexts, so the view model can create its own contexts when it
        /// needs them instead of sharing one long-lived context.
        /// </summary>
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
        private readonly ApiJobSubmissionService _apiJobSubmissionService;
        private readonly ApiWeatherService _apiWeatherService;
        private readonly ApiSystemConfigService _apiSystemConfigService;

        public UpdateJobStatusConfirmModalViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext,
            ApiJobSubmissionService apiJobSubmissionService,
            ApiWeatherService apiWeatherService,
            ApiSystemConfigService apiSystemConfigService)
        {
            _readContext = readContext;
            _writeContext = writeContext;
            _apiJobSubmissionService = apiJobSubmissionService;
            _apiWeatherService = apiWeatherService;
            _apiSystemConfigService = apiSystemConfigService;
        }

        public UpdateJobStatusConfirmModalViewModel GetViewModel()
        {
            // Each view model gets the same injected service instances; only the view model object
            // itself is new.
            return new UpdateJobStatusConfirmModalViewModel(_readContext, _writeContext, _apiJobSubmissionService, _apiWeatherService, _apiSystemConfigService);
        }
    }
}
