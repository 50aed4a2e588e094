namespace Cyrodor.Client.Data.Enums;

public enum TimeEnum
{
    Seconds,
    Minutes,
    Hours,
    Days
}
