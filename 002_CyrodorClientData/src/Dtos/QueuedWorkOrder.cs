/*
 * Copies the eleven fields of a DispatchWorkOrderData into an init-only record and back again, one
 * to one, with no conversion or checks. Both mappings must list the same fields, or a round trip
 * drops values.
 */
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Client.Data.Dtos;

public record QueuedWorkOrder
{
    public int WorkOrderId { get; init; }
    public int LocationId { get; init; }
    public DateTime WorkOrderDate { get; init; }
    public DateTime? CompleteDate { get; init; }
    public DateTime? CancelDate { get; init; }
    /// <summary>
    /// Declared non-nullable, but an instance built without setting it still holds null.
    /// </summary>
    public string Customer { get; init; } = null!;
    public string Service { get; init; } = null!;
    public string? CrewForeman { get; init; }
    public WorkOrderStatus Status { get; init; }
    public string? WoMemo { get; init; }
    public string? SchedulerMemo { get; init; }

    /// <summary>
    /// Reads nothing from the instance it is called on, so it needs some existing instance; the new
    /// record comes only from workOrder.
    /// </summary>
    public QueuedWorkOrder FromDispatchWorkOrder(DispatchWorkOrderData workOrder) => new()
    {
        WorkOrderId = workOrder.WorkOrderId,
        LocationId = workOrder.LocationId,
        WorkOrderDate = workOrder.WorkOrderDate,
        CompleteDate = workOrder.CompleteDate,
        CancelDate = workOrder.CancelDate,
        Customer = workOrder.Customer,
        Service = workOrder.Service,
        CrewForeman = workOrder.CrewForeman,
        Status = workOrder.Status,
        WoMemo = workOrder.WoMemo,
        SchedulerMemo = workOrder.SchedulerMemo
    };

    /// <summary>
    /// Nullable dates, foreman and memos pass through unchanged, nulls included.
    /// </summary>
    public DispatchWorkOrderData ToDispatchWorkOrder() => new()
    {
        WorkOrderId = WorkOrderId,
        LocationId = LocationId,
        WorkOrderDate = WorkOrderDate,
        CompleteDate = CompleteDate,
        CancelDate = CancelDate,
        Customer = Customer,
        Service = Service,
        CrewForeman = CrewForeman,
        Status = Status,
        WoMemo = WoMemo,
        SchedulerMemo = SchedulerMemo
    };
}
