/*
 * Creates ManageJobViewModel objects that receive the job entry API service plus read and write
 * context factories captured at construction.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class ManageJobViewModelFactory : IViewModelFactory<ManageJobViewModel>
    {
        private readonly ApiJobEntryService _apiJobEntryService;
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public ManageJobViewModelFactory(
            ApiJobEntryService apiJobEntryService,
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _apiJobEntryService = apiJobEntryService;
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Returns a new view model each time. All instances share this factory's three dependency
        /// references.
        /// </summary>
        public ManageJobViewModel GetViewModel()
        {
            return new ManageJobViewModel(_apiJobEntryService, _readContext, _writeContext);
        }
    }
}
