/*
 * Client-side material entry record that adds no members to MaterialEntry.
 */
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Models;

public record ClientMaterialEntry : MaterialEntry;
