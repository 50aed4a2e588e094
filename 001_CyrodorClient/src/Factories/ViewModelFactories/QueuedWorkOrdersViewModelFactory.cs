/*
 * Creates QueuedWorkOrdersViewModel objects, each receiving the read and write context factories
 * stored by the constructor.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class QueuedWorkOrdersViewModelFactory : IViewModelFactory<QueuedWorkOrdersViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public QueuedWorkOrdersViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Returns a fresh view model per call. The same two context factory references are shared
        /// by all of them.
        /// </summary>
        public QueuedWorkOrdersViewModel GetViewModel()
        {
            return new QueuedWorkOrdersViewModel(_readContext, _writeContext);
        }
    }
}
