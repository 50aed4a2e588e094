/*
 * Init-only record tying a work order id to customer and service text.
 */
namespace Cyrodor.Domain.Dtos
{
    public record JobEntryInfo
    {
        public int WorkOrderId { get; init; }
        public string Customer { get; init; }
        public string Service { get; init; }
    }
}
