/*
 * Pairs a work order id with a job status action; each constructor parameter seeds a read-only
 * field behind an init-only property, so a with-expression can still replace either value.
 */
using Cyrodor.Client.Data.Enums;

namespace Cyrodor.Client.Data.Models;

public record UpdateJobStatusConfirmModalOptions(int WorkOrderId, JobStatusAction Action)
{
    readonly int workOrderId = WorkOrderId;
    public int WorkOrderId
    {
        get => workOrderId;
        init => workOrderId = value;
    }

    readonly JobStatusAction jobStatusAction = Action;
    public JobStatusAction Action
    {
        get => jobStatusAction;
        init => jobStatusAction = value;
    }
}
