/*
 * Builds ManageCrewViewModel objects from a read-only context factory and the employee API
 * service. No write context factory is held here.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class ManageCrewViewModelFactory : IViewModelFactory<ManageCrewViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly ApiEmployeeService _apiEmployeeService;

        public ManageCrewViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            ApiEmployeeService apiEmployeeService)
        {
            _readContext = readContext;
            _apiEmployeeService = apiEmployeeService;
        }

        /// <summary>
        /// Each call returns a new view model sharing the same read factory and employee service
        /// references.
        /// </summary>
        public ManageCrewViewModel GetViewModel()
        {
            return new ManageCrewViewModel(_readContext, _apiEmployeeService);
        }
    }
}
