/*
 * Holds an employee list, which starts empty rather than null, plus an optional override date.
 */
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.Dtos;

public record HeatStressAcknowledgementData
{

    public List<ClientEmployee> EmployeesRequiringAcknowledgement { get; set; } = new();
    public DateTime? AcknowledgementOverrideDate { get; set; }


}
