/*
 * Creates DispatchFilterViewModel objects, passing each one the read and write context factories
 * stored when this factory was constructed.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class DispatchFilterViewModelFactory : IViewModelFactory<DispatchFilterViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public DispatchFilterViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Returns a new view model each time it is called. All instances share the same two
        /// context factory references.
        /// </summary>
        public DispatchFilterViewModel GetViewModel()
        {
            return new DispatchFilterViewModel(_readContext, _writeContext);
        }
    }
}
