/*
 * Supplies JobQuestionModalViewModel instances with the job submission API, the location-based
 * config API and both database context factories. Everything is received once in the constructor
 * and passed unchanged to each new view model.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class JobQuestionModalViewModelFactory : IViewModelFactory<JobQuestionModalViewModel>
    {
        private readonly ApiJobSubmissionService _apiJobSubmissionService;
        private readonly ApiLocationBasedConfigService _apiLocationBasedConfigService;
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public JobQuestionModalViewModelFactory(
            ApiJobSubmissionService apiJobSubmissionService,
            ApiLocationBasedConfigService apiLocationBasedConfigService,
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _apiJobSubmissionService = apiJobSubmissionService;
            _apiLocationBasedConfigService = apiLocationBasedConfigService;
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Creates a fresh view model on each call. Because all four arguments share references
        /// held by this factory, every modal built here talks to the same service objects.
        /// </summary>
        public JobQuestionModalViewModel GetViewModel()
        {
            return new JobQuestionModalViewModel(
                _apiJobSubmissionService,
                _apiLocationBasedConfigService,
                _readContext,
                _writeContext);
        }
    }
}
