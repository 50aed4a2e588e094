using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Models;

/// <summary>
/// Client-side location tracking record; it adds the upload state to LocationTracking.
/// </summary>
public record ClientLocationTracking : LocationTracking
{
    public bool IsSubmittedToServer { get; set; }
    public int SubmissionFailCount { get; init; }
}
