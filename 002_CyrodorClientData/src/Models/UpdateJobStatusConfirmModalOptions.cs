using Cyrodor.Client.Data.Enums;

namespace Cyrodor.Client.Data.Models;

public record UpdateJobStatusConfirmModalOptions(int WorkOrderId, JobStatusAction action)
{
    readonly int workOrderId = WorkOrderId;
    public int WorkOrderId
    {
        get => workOrderId;
        init => workOrderId = value;
    }

    readonly JobStatusAction jobStatusAction = action;
    /// <summary>
    /// Named the same as the lowercase parameter, so it replaces the generated property and
    /// deconstruction uses it.
    /// </summary>
    public JobStatusAction action
    {
        get => jobStatusAction;
        init => jobStatusAction = value;
    }
}
