/*
 * Filter record with location ids, status items, optional text filters, a memo flag and an
 * optional date range.
 */
using System;
using System.Collections.Generic;

namespace Cyrodor.Domain.Dtos
{
    public record DispatchWorkOrderRequest
    {
        public List<int> LocationIds { get; init; } = new();

        public List<WorkOrderStatusItem> StatusItems { get; init; } = new();

        public string? Service { get; set; }

        public string? Customer { get; set; }

        public string? CrewForeman { get; set; }

        /// <summary>
        /// Nullable, but it starts as false rather than null.
        /// </summary>
        public bool? ShowMemo { get; set; } = false;

        public DateTime? StartDate { get; init; }

        public DateTime? EndDate { get; init; }
    }
}
