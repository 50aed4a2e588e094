/*
 * Immutable record pairing a contract identifier with its billing type identifier.
 */
namespace Cyrodor.Domain.Models;

public record Contract
{
    public int Id { get; init; }

    public int BillingTypeId { get; init; }
}
