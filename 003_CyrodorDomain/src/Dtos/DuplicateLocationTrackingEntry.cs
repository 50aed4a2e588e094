/*
 * Mutable class holding an employee id, a timestamp and coordinates, each of which may be absent.
 */
using System;

namespace Cyrodor.Domain.Dtos
{
    public class DuplicateLocationTrackingEntry
    {
        public int? EmpId { get; set; }
        public DateTime? Timestamp { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
