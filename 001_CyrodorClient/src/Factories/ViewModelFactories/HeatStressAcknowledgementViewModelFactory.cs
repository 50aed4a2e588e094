/*
 * Builds HeatStressAcknowledgementViewModel objects. Each one gets the read and write context
 * factories and the telemetry data object, all captured by the constructor and shared across every
 * instance produced.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Factories.ViewModelFactories
{
    public class HeatStressAcknowledgementViewModelFactory : IViewModelFactory<HeatStressAcknowledgementViewModel>
    {
        private readonly IDbContextFactory<CyrodorReadContext> _readContext;
        private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
        /// <summary>
        /// Typed as an interface from the DTO namespace, so any ITelemetryData implementation
        /// registered by the caller flows through unchanged.
        /// </summary>
        private readonly ITelemetryData _telemetryData;

        public HeatStressAcknowledgementViewModelFactory(
            IDbContextFactory<CyrodorReadContext> readContext,
            IDbContextFactory<CyrodorWriteContext> writeContext,
            ITelemetryData telemetryData)
        {
            _readContext = readContext;
            _writeContext = writeContext;
            _telemetryData = telemetryData;
        }

        /// <summary>
        /// Constructs a new view model per call, passing arguments in constructor order: read
        /// factory, write factory, then telemetry.
        /// </summary>
        public HeatStressAcknowledgementViewModel GetViewModel()
        {
            return new HeatStressAcknowledgementViewModel(_readContext, _writeContext, _telemetryData);
        }
    }
}
