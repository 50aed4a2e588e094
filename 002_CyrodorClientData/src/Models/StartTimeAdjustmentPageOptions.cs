/*
 * Positional record whose required work order id seeds a read-only field behind an init-only
 * property.
 */
namespace Cyrodor.Client.Data.Models;

public record StartTimeAdjustmentPageOptions(int WorkOrderId)
{
    readonly int workOrderId = WorkOrderId;
    public int WorkOrderId
    {
        get => workOrderId;
        init => workOrderId = value;
    }
}
