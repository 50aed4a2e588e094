using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Models;

/// <summary>
/// Client-side location tracking record with no members beyond LocationTracking.
/// </summary>
public record ClientLocationTracking : LocationTracking
{

}
