/*
 * Records one edit to a job entry's start time, keeping the first and the new values side by side;
 * only UpdatedStartTime stays settable afterward.
 */
using System;

namespace Cyrodor.Domain.Models
{

    public record JobEntryStartTimeEdit
    {
        public int Id { get; init; }

        public string UniqueId { get; init; }

        public int EmployeeId { get; init; }

        public DateTime InitialStartTime { get; init; }
        
        public DateTime UpdatedStartTime { get; set; }
        
        public DateTime CreateDate { get; init; }
        
        public string PhoneNumber { get; init; }
    }
}
