/*
 * Client-side record deriving from VersionInfo that adds no members of its own.
 */
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Models;

public record ClientVersionInfo : VersionInfo
{

}
