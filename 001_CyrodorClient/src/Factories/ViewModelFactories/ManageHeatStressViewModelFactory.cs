/*
 * Produces ManageHeatStressViewModel instances with both context factories, the telemetry data
 * object and the heat stress acknowledgement API service. These are stored once by the constructor
 * and passed to every view model created.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class ManageHeatStressViewModelFactory : IViewModelFactory<ManageHeatStressViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
        private readonly ITelemetryData _telemetryData;
        private readonly ApiHeatStressAcknowledgementService _apiHeatStressAcknowledgementService;

        public ManageHeatStressViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext,
            ITelemetryData telemetryData,
            ApiHeatStressAcknowledgementService apiHeatStressAcknowledgementService)
        {
            _readContext = readContext;
            _writeContext = writeContext;
            _telemetryData = telemetryData;
            _apiHeatStressAcknowledgementService = apiHeatStressAcknowledgementService;
        }

        /// <summary>
        /// Constructs a fresh view model per call with arguments in constructor order: read
        /// factory, write factory, telemetry, then the acknowledgement service.
        /// </summary>
        public ManageHeatStressViewModel GetViewModel()
        {
            return new ManageHeatStressViewModel(
                _readContext,
                _writeContext,
                _telemetryData,
                _apiHeatStressAcknowledgementService);
        }
    }
}
