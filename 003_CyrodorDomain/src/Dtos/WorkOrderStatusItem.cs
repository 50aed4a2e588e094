/*
 * Init-only record for a status option with id, name and selection flag.
 */
namespace Cyrodor.Domain.Dtos
{
    public record WorkOrderStatusItem
    {
        public int Id { get; init; }
        public string Name { get; init; }
        public bool IsSelected { get; init; }
    }
}
