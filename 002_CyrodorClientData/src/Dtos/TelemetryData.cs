/*
 * Telemetry values are kept as strings. Each starts as "Unknown", so unset fields read as that
 * instead of null.
 */
namespace Cyrodor.Client.Data.Dtos
{
    public class TelemetryData : ITelemetryData
    {
        public string EmployeeId { get; set; } = "Unknown";
        public string PhoneNumber { get; set; } = "Unknown";
        public string HasLocalHeatStressAck { get; set; } = "Unknown";
        public string HeatIndex { get; set; } = "Unknown";
    }
}
