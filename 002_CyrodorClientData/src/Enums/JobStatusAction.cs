namespace Cyrodor.Client.Data.Enums;

public enum JobStatusAction
{
    None,
    Pause,
    Resume
}
