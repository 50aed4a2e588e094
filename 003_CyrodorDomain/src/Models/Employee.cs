/*
 * Immutable employee record with name, cell phone settings, a location identifier, the locations
 * available to it and a verification state.
 */
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Domain.Models;

public record Employee
{
    public int Id { get; init; }

    public string? Name { get; init; }

    public int LocationId { get; init; }

    public string? CellPhone { get; init; }

    public bool? CellAllowAny { get; init; }

    public List<SecurityLocation> AvailableLocations { get; init; }

    public EmployeeVerificationState VerificationState { get; init; }

    public Employee()
    {
        // Starts empty so callers can enumerate it without a null check.
        AvailableLocations = new List<SecurityLocation>();
    }
}
