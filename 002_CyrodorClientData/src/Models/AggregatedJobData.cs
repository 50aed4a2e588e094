/*
 * Flat view of a job with customer and service text, assigned employees, status and type; its
 * flags decide which pause, resume and material actions apply.
 */
using Cyrodor.Client.Data.Enums;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Client.Data.Models;
public record AggregatedJobData
{
    public int Id { get; set; }
    public int WorkOrderId { get; set; }
    /// <summary>
    /// Placeholder text stays unless a lookup fills the customer in.
    /// </summary>
    public string Customer { get; set; } = "NO CUSTOMER FOUND";
    public string Service { get; set; } = "NO SERVICE FOUND";

    public List<int> EmployeeIds { get; set; } = new();
    public JobStatus Status { get; set; }
    public JobType Type { get; init; }

    public bool CanResume => Status == JobStatus.Paused;
    public bool CanPause => Status != JobStatus.Paused;

    /// <summary>
    /// False for delivery-pickup and material-delivery jobs, true for every other type.
    /// </summary>
    public bool CanAddMaterial => Type is not JobType.IsDeliveryPickupJob and not JobType.IsMaterialDeliveryJob;
}
