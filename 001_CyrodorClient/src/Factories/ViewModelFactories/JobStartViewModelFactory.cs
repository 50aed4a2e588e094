/*
 * Creates JobStartViewModel objects that depend on three API services (job entry, job submission
 * and heat stress acknowledgement), the heat stress employee lookup service, and the read and
 * write context factories. The factory only stores these dependencies in its constructor and
 * forwards them positionally, so adding a dependency means changing the fields, the constructor
 * and GetViewModel together.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class JobStartViewModelFactory : IViewModelFactory<JobStartViewModel>
    {
        private readonly ApiJobEntryService _apiJobEntryService;
        private readonly ApiJobSubmissionService _apiJobSubmissionService;
        private readonly ApiHeatStressAcknowledgementService _apiHeatStressAcknowledgementService;
        private readonly GetEmployeesNeedingHeatStressService _getEmployeesNeedingHeatStressService;
        /// <summary>
        /// Context factories rather than contexts are stored, so the view model can obtain its own
        /// contexts when it needs them instead of sharing one long-lived context.
        /// </summary>
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public JobStartViewModelFactory(
            ApiJobEntryService apiJobEntryService,
            ApiJobSubmissionService apiJobSubmissionService,
            ApiHeatStressAcknowledgementService apiHeatStressAcknowledgementService,
            GetEmployeesNeedingHeatStressService getEmployeesNeedingHeatStressService,
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _apiJobEntryService = apiJobEntryService;
            _apiJobSubmissionService = apiJobSubmissionService;
            _apiHeatStressAcknowledgementService = apiHeatStressAcknowledgementService;
            _getEmployeesNeedingHeatStressService = getEmployeesNeedingHeatStressService;
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// Returns a new view model each call. The three API service arguments are distinct
        /// concrete types, so a misordered argument fails to compile instead of silently swapping
        /// services.
        /// </summary>
        public JobStartViewModel GetViewModel()
        {
            return new JobStartViewModel(
                _apiJobEntryService,
                _apiJobSubmissionService,
                _apiHeatStressAcknowledgementService,
                _getEmployeesNeedingHeatStressService,
                _readContext,
                _writeContext);
        }
    }
}
