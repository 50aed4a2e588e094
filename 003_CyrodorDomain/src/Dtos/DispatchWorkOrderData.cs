/*
 * Immutable record carrying one work order's dates, names, status and queue flag, plus two memos,
 * each paired with a flag for whether to show it.
 */
using Cyrodor.Domain.Enums;
using System;

namespace Cyrodor.Domain.Dtos
{
    public record DispatchWorkOrderData
    {
        public int WorkOrderId { get; init; }

        public int LocationId { get; init; }

        public DateTime WorkOrderDate { get; init; }

        /// <summary>
        /// Complete, cancel and end dates are nullable, so null means that date is not set.
        /// </summary>
        public DateTime? CompleteDate { get; init; }

        public DateTime? CancelDate { get; init; }

        public DateTime? EndDate { get; init; }

        public string? Customer { get; init; }

        public string? Service { get; init; }

        public string? CrewForeman { get; init; }

        public WorkOrderStatus Status { get; init; }

        public bool IsQueued { get; init; }

        public string? WoMemo { get; init; }

        public bool ShowMemo { get; init; }

        public string? SchedulerMemo { get; init; }

        public bool ShowSchedulerMemo { get; init; }
    }
}
