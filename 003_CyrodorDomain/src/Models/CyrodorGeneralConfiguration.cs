/*
 * Per-location settings record with init-only properties; the nullable members may be left unset,
 * while RequireLocationTracking and AskLunchQuestion start false.
 */
namespace Cyrodor.Domain.Models;

[Serializable]
public record CyrodorGeneralConfiguration()
{
    public int Id { get; init; }
    public int LocationId { get; init; }
    public bool? ShowCompleteOption { get; init; }
    /// <summary>
    /// The start and end months are plain nullable ints, and this record does not check their
    /// range.
    /// </summary>
    public int? SnowJobTypesStartMonth { get; init; }
    public int? SnowJobTypesEndMonth { get; init; }
    public bool RequireLocationTracking { get; init; } = false;
    public bool AskLunchQuestion { get; init; } = false;
    public TimeSpan? LunchTime { get; init; }
    public bool AllowStartTimeEdits { get; init; }
}
