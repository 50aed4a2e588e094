namespace Cyrodor.Domain.Enums;

/// <summary>
/// The value is the number of days between repeats.
/// </summary>
public enum RepeatFrequency
{
    Daily = 1,
    Weekly = 7
}
