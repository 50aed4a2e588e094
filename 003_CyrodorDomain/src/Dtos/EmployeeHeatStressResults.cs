/*
 * Groups heat stress results per employee and adds a view-state flag that notifies bindings.
 * EmployeeHeatStressCheck owns a list of EmployeeHeatStressResults records and derives HasIssue
 * from their statuses. IsExpanded raises PropertyChanged for itself and for ChevronRotation, which
 * is computed from it.
 */
using Cyrodor.Domain.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cyrodor.Domain.Dtos
{
    public class EmployeeHeatStressCheck : INotifyPropertyChanged
    {
        public int EmployeeId { get; set; }

        public string EmployeeName { get; set; } = string.Empty;

        public List<EmployeeHeatStressResults> Results { get; set; } = new();

        /// <summary>
        /// True when any result has a status other than NoData or NotNeeded; an empty list gives
        /// false.
        /// </summary>
        public bool HasIssue => Results.Any(i => i.Status != HeatStressStatus.NoData && i.Status != HeatStressStatus.NotNeeded);

        private bool _isExpanded = false;

        /// <summary>
        /// Expanded gives 0 degrees and collapsed gives 270.
        /// </summary>
        public double ChevronRotation => IsExpanded ? 0 : 270;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Returning early on an equal value avoids raising change events when nothing
                // changed.
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
                OnPropertyChanged(nameof(ChevronRotation));
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }

    public record EmployeeHeatStressResults
    {
        public int EmployeeId { get; init; }

        public string EmployeeName { get; set; } = string.Empty;

        public DateTime? Date { get; init; }

        public HeatStressStatus Status { get; init; }

        public decimal? HeatIndex { get; init; }
    }
}
