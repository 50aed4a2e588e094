/*
 * Material entry record: JobId, Quantity and UnitOfMeasure are fixed at creation, while EmpId,
 * WorkId and CreateDate can still be set afterwards.
 */
using Cyrodor.Domain.Enums;
using System.ComponentModel.DataAnnotations;

namespace Cyrodor.Domain.Models;

[Serializable]
public record MaterialEntry()
{
    public int Id { get; init; }

    public string? JobId { get; init; }
    public double? Quantity { get; init; }
    public UnitOfMeasure UnitOfMeasure { get; init; }
    public int? EmpId { get; set; }
    public int? WorkId { get; set; }
    public DateTime? CreateDate { get; set; }

}
