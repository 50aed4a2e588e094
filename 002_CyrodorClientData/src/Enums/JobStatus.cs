namespace Cyrodor.Client.Data.Enums;

public enum JobStatus
{
    Unknown = 0,
    Active = 1,
    Paused,
    Stopped,
    Submitted
}
