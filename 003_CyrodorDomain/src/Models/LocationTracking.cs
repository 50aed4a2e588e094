/*
 * Records one employee location entry: a date stamp, optional latitude and longitude, an optional
 * work order id, and optional start and end times.
 */
using Cyrodor.Domain.Enums;
using System.ComponentModel.DataAnnotations;

namespace Cyrodor.Domain.Models;

[Serializable]
public record LocationTracking()
{
    public int Id { get; init; }
    public int EmployeeId { get; init; }
    public DateTime DateStamp { get; init; }
    public double? Latitude { get; init; }
    public double? Longitude { get; init; }
    public int? WorkOrderId { get; init; }
    public DateTime? StartTime { get; init; }
    public DateTime? EndTime { get; init; }
}
