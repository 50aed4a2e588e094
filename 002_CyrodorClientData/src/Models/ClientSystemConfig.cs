/*
 * Client-side record deriving from SystemConfig that adds no members of its own.
 */
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Models;

public record ClientSystemConfig : SystemConfig
{
    
}
