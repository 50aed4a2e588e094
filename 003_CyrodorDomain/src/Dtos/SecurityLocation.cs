/*
 * Init-only record for a named location linked to an employee id, with a selection flag.
 */
namespace Cyrodor.Domain.Dtos
{
    public record SecurityLocation
    {
        public int Id { get; init; }
        public string Name { get; init; }
        public int EmployeeId { get; init; }
        public bool IsSelected { get; init; }
    }
}
