namespace Cyrodor.Client.Data.Dtos
{
    public interface ITelemetryData
    {
        string EmployeeId { get; set; }
        string PhoneNumber { get; set; }
        string HasLocalHeatStressAck { get; set; }
        string HeatIndex { get; set; }
    }
}
