/*
 * Carries the id of the work order a crew modal is for.
 */
namespace Cyrodor.Client.Data.Models;
public record AddCrewModalOptions(int WorkOrderId);
