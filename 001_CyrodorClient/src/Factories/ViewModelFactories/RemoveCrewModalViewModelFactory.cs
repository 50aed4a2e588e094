/*
 * Supplies RemoveCrewModalViewModel instances with the job submission API service and both
 * database context factories, captured once at construction.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class RemoveCrewModalViewModelFactory : IViewModelFactory<RemoveCrewModalViewModel>
    {
        private readonly ApiJobSubmissionService _apiJobSubmissionService;
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public RemoveCrewModalViewModelFactory(
            ApiJobSubmissionService apiJobSubmissionService,
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _apiJobSubmissionService = apiJobSubmissionService;
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Each call builds a new view model. The submission service comes first, followed by the
        /// read and then the write factory, as the view model's constructor expects.
        /// </summary>
        public RemoveCrewModalViewModel GetViewModel()
        {
            return new RemoveCrewModalViewModel(_apiJobSubmissionService, _readContext, _writeContext);
        }
    }
}
