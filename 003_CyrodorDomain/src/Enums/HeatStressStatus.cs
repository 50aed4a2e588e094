namespace Cyrodor.Domain.Enums;

public enum HeatStressStatus
{
    Pending,
    Complete,
    Unsubmitted,
    IncompleteEntry,
    IgnorePrompt,
    ReadyToSave,
    NotAcknowledged,
    NoInformation,
    NoData,
    NotNeeded
}
