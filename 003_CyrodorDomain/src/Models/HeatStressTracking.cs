/*
 * Immutable record of one employee's heat index reading on a date, with optional coordinates.
 */
namespace Cyrodor.Domain.Models;

public record HeatStressTracking
{
    public int Id { get; init; }

    public int EmployeeId { get; init; }

    public double? Latitude { get; init; }

    public double? Longitude { get; init; }

    public decimal HeatIndex { get; init; }

    public DateTime Date { get; init; }
}
