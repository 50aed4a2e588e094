/*
 * Extends the shared user settings with an optional last job end time, which can be set only
 * during object initialization.
 */
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Models;

public record ClientUserSettings : UserSettings
{
    readonly DateTime? lastJobEndTime;
    public DateTime? LastJobEndTime
    {
        get => lastJobEndTime;
        init => lastJobEndTime = value;
    }
}
