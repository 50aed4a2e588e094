/*
 * Adds values from an injected ITelemetryData to each Application Insights telemetry item as
 * global properties. The values are read anew for every item, so later changes to that data show
 * up in subsequent telemetry.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Cyrodor.Client.Data.Dtos;

namespace Cyrodor.Client.Services
{
    public class EmployeeTelemetryInitializer : ITelemetryInitializer
    {
        private readonly ITelemetryData _telemetryData;

        public EmployeeTelemetryInitializer(ITelemetryData telemetryData)
        {
            _telemetryData = telemetryData;
        }

        public void Initialize(ITelemetry telemetry)
        {
            AddGlobalProperty("EmployeeId", _telemetryData.EmployeeId, telemetry);
            AddGlobalProperty("PhoneNumber", _telemetryData.PhoneNumber, telemetry);
            AddGlobalProperty("HasLocalHeatStressAck", _telemetryData.HasLocalHeatStressAck, telemetry);
            AddGlobalProperty("HeatIndex", _telemetryData.HeatIndex, telemetry);
        }
        private static void AddGlobalProperty(string key,string value, ITelemetry telemetry)
        {
            // Null or empty values add no property, so the key is left out rather than sent blank.
            if(string.IsNullOrEmpty(value))
                return;
            // The indexer overwrites any value already under this key instead of throwing on a
            // duplicate.
            telemetry.Context.GlobalProperties[key] = value;
        }
    }
}
