/*
 * Creates RemoveLocalEmployeeModalViewModel objects that receive only the write context factory.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class RemoveLocalEmployeeModalViewModelFactory : IViewModelFactory<RemoveLocalEmployeeModalViewModel>
    {
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public RemoveLocalEmployeeModalViewModelFactory(IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _writeContext = writeContext;
        }

        /// <summary>
        /// A new view model is returned on each call, all sharing one write factory reference.
        /// </summary>
        public RemoveLocalEmployeeModalViewModel GetViewModel()
        {
            return new RemoveLocalEmployeeModalViewModel(_writeContext);
        }
    }
}
