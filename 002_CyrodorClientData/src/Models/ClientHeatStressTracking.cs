/*
 * Client-side name for the domain heat stress tracking record, adding no members.
 */
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Models;
public record ClientHeatStressTracking : HeatStressTracking { }
