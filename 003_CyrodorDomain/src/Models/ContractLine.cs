/*
 * Immutable contract line with an optional contract identifier.
 */
namespace Cyrodor.Domain.Models;

public record ContractLine
{
    public int Id { get; init; }

    public int? ContractId { get; init; }

    public Contract Contract { get; init; }

    public ContractLine()
    {
        // Keeps Contract non-null even when ContractId is null.
        Contract = new Contract();
    }
}
