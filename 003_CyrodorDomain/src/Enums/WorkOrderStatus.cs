namespace Cyrodor.Domain.Enums;

public enum WorkOrderStatus
{
    Active = 1,
    InProcess = 2
}
