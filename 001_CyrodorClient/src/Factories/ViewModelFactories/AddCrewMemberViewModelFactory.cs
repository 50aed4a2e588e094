/*
 * Creates AddCrewMemberViewModel objects and passes each one the employee API service and the read
 * and write context factories supplied once through the constructor.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class AddCrewMemberViewModelFactory : IViewModelFactory<AddCrewMemberViewModel>
    {
        private readonly ApiEmployeeService _apiEmployeeService;
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public AddCrewMemberViewModelFactory(
            ApiEmployeeService apiEmployeeService,
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _apiEmployeeService = apiEmployeeService;
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Each call returns a fresh view model. The read and write factories have different
        /// generic types, so passing them in the wrong order would not compile, while the employee
        /// service always goes first.
        /// </summary>
        public AddCrewMemberViewModel GetViewModel()
        {
            return new AddCrewMemberViewModel(_apiEmployeeService, _readContext, _writeContext);
        }
    }
}
