/*
 * Produces AddCrewModalViewModel instances that need the job submission API, the heat stress
 * employee lookup service and both database context factories. The constructor captures these
 * dependencies once, and GetViewModel hands the same references to every view model it builds.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class AddCrewModalViewModelFactory : IViewModelFactory<AddCrewModalViewModel>
    {
        private readonly ApiJobSubmissionService _apiJobSubmissionService;
        /// <summary>
        /// This service comes from the client services namespace rather than the API services
        /// namespace, which is why this file imports both.
        /// </summary>
        private readonly GetEmployeesNeedingHeatStressService _getEmployeesNeedingHeatStressService;
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public AddCrewModalViewModelFactory(
            ApiJobSubmissionService apiJobSubmissionService,
            GetEmployeesNeedingHeatStressService getEmployeesNeedingHeatStressService,
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _apiJobSubmissionService = apiJobSubmissionService;
            _getEmployeesNeedingHeatStressService = getEmployeesNeedingHeatStressService;
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// The arguments are passed in the order the view model's constructor declares. A new
        /// instance is created on every call, so any per-modal state lives in the view model and
        /// not in this factory.
        /// </summary>
        public AddCrewModalViewModel GetViewModel()
        {
            return new AddCrewModalViewModel(
                _apiJobSubmissionService,
                _getEmployeesNeedingHeatStressService,
                _readContext,
                _writeContext);
        }
    }
}
