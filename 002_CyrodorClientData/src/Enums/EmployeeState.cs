namespace Cyrodor.Client.Data.Enums;

public enum EmployeeState
{
    OffJob,
    OnJob
}
