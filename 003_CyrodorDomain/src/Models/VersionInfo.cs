/*
 * Immutable record pairing a numeric version code with a version name.
 */
namespace Cyrodor.Domain.Models
{
    public record VersionInfo
    {
        public int VersionCode { get; init; }

        public string VersionName { get; init; }
    }
}
