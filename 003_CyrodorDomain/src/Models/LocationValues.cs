/*
 * Init-only record carrying a location id, its optional name, a version code and an optional
 * UomValues number.
 */
using Cyrodor.Domain.Enums;
using System.ComponentModel.DataAnnotations;

namespace Cyrodor.Domain.Models;

[Serializable]
public record LocationValues()
{
    public int LocationId { get; init; }
    public string? Location { get; init; } = string.Empty;
    public int VersionCode { get; init; }
    public int? UomValues { get; init; }
}
