/*
 * Builds AddCommentViewModel instances through the generic view-model factory contract, giving
 * each one the read and write database context factories this object received once at
 * construction.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class AddCommentViewModelFactory : IViewModelFactory<AddCommentViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public AddCommentViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Every call constructs a new view model, and all of them share the same two context
        /// factory references, so nothing is cached or reused here.
        /// </summary>
        public AddCommentViewModel GetViewModel()
        {
            return new AddCommentViewModel(_readContext, _writeContext);
        }
    }
}
