/*
 * Edits a job entry's start time through a selectable time of day, accepting only times within ten
 * minutes of the original start. Accepted times are written into UpdatedStartTime. Rejected ones
 * reset SelectedTime and show a warning toast through the injected notifier.
 */
using Cyrodor.Domain.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrodor.Domain.Interfaces;

namespace Cyrodor.Client.Data.Models;

public record ClientJobEntryStartTimeEdit : JobEntryStartTimeEdit, INotifyPropertyChanged
{
    readonly IUserNotifier _notifier;
    TimeSpan _selectedTime;

    public string EmployeeName { get => _employeeName; init
    {
        if (string.Equals(_employeeName, value, StringComparison.Ordinal)) return;
        _employeeName = value;
        OnPropertyChanged();
    } }

    readonly string _employeeName = string.Empty;

    public ClientJobEntryStartTimeEdit(IUserNotifier notifier)
    {
        _notifier = notifier;
    }

    public TimeSpan SelectedTime
    {
        get => _selectedTime;
        set
        {
            if (_selectedTime == value) return;
            // The reset still raises PropertyChanged so a bound picker shows the original time
            // again; the toast is not awaited.
            if (!ValidateTime(value))
            {
                _selectedTime = InitialStartTime.TimeOfDay;
                OnPropertyChanged();
                _ = _notifier.ShowToastAsync("StartTimeWarning")
                    .ConfigureAwait(false);

                return;
            }

            _selectedTime = value;
            OnPropertyChanged();

            UpdatedStartTime = UpdatedStartTime.Date + value;
        }
    }

    /// <summary>
    /// Compares at minute precision in either direction. With an initial 08:05:40, both 07:55 and
    /// 08:15 pass, while 08:16 fails.
    /// </summary>
    bool ValidateTime(TimeSpan time)
    {
        var initialTime = new TimeSpan(InitialStartTime.Hour, InitialStartTime.Minute, 0);
        var difference = (time - initialTime).Duration();
        var tenMinutes = TimeSpan.FromMinutes(10);

        return difference <= tenMinutes;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
