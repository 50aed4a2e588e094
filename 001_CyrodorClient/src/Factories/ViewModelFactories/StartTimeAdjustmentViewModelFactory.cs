/*
 * Creates StartTimeAdjustmentViewModel objects, each given the read and write context factories
 * captured by this factory's constructor.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class StartTimeAdjustmentViewModelFactory : IViewModelFactory<StartTimeAdjustmentViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public StartTimeAdjustmentViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Returns a new view model on every call, all sharing the same two context factory
        /// references.
        /// </summary>
        public StartTimeAdjustmentViewModel GetViewModel()
        {
            return new StartTimeAdjustmentViewModel(_readContext, _writeContext);
        }
    }
}
