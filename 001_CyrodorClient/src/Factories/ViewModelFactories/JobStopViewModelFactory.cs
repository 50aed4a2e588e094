/*
 * Builds JobStopViewModel instances wired to the heat stress acknowledgement, job submission and
 * job entry API services plus the read and write context factories. Dependencies are captured once
 * at construction and shared by every view model this factory returns.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class JobStopViewModelFactory : IViewModelFactory<JobStopViewModel>
    {
        /// <summary>
        /// These fields are declared in the same order as the constructor parameters, which differs
        /// from JobStartViewModelFactory's ordering of the same services.
        /// </summary>
        private readonly ApiHeatStressAcknowledgementService _apiHeatStressAcknowledgementService;
        private readonly ApiJobSubmissionService _apiJobSubmissionService;
        private readonly ApiJobEntryService _apiJobEntryService;
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

        public JobStopViewModelFactory(
            ApiHeatStressAcknowledgementService apiHeatStressAcknowledgementService,
            ApiJobSubmissionService apiJobSubmissionService,
            ApiJobEntryService apiJobEntryService,
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext)
        {
            _apiHeatStressAcknowledgementService = apiHeatStressAcknowledgementService;
            _apiJobSubmissionService = apiJobSubmissionService;
            _apiJobEntryService = apiJobEntryService;
            _readContext = readContext;
            _writeContext = writeContext;
        }

        /// <summary>
        /// A new view model is constructed per call, with arguments in the order JobStopViewModel's
        /// constructor declares them.
        /// </summary>
        public JobStopViewModel GetViewModel()
        {
            return new JobStopViewModel(
                _apiHeatStressAcknowledgementService,
                _apiJobSubmissionService,
                _apiJobEntryService,
                _readContext,
                _writeContext);
        }
    }
}
