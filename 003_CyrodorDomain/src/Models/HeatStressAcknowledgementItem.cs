/*
 * Immutable record of an employee's heat stress acknowledgement: phone number, signature and photo
 * bytes, timestamp and status.
 */
using Cyrodor.Domain.Enums;

namespace Cyrodor.Domain.Models;

public record HeatStressAcknowledgementItem
{
    public int Id { get; init; }

    public string PhoneNumber { get; init; }

    public int EmployeeId { get; init; }

    public byte[] SignatureData { get; init; }

    public byte[] PhotoData { get; init; }

    public DateTime AcknowledgementDateTime { get; init; }

    public HeatStressStatus Status { get; init; }

    public HeatStressAcknowledgementItem()
    {
        PhoneNumber = string.Empty;
        // Empty arrays rather than null, so length checks work before anything is captured.
        SignatureData = Array.Empty<byte>();
        PhotoData = Array.Empty<byte>();
        // Local time at construction, unless an object initializer sets another value.
        AcknowledgementDateTime = DateTime.Now;
        Status = HeatStressStatus.Pending;
    }
}
