namespace Cyrodor.Domain.Enums;

public enum EmployeeVerificationState
{
    Undetermined,
    Mismatch,
    Verified
}
