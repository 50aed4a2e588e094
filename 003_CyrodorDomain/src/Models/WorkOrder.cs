/*
 * Work order record whose ContractLine starts as a new instance, not null.
 */
namespace Cyrodor.Domain.Models
{
    public record WorkOrder
    {
        public int Id { get; init; }

        public int? ContractLineId { get; init; }

        public ContractLine ContractLine { get; init; } = new();
    }
}
