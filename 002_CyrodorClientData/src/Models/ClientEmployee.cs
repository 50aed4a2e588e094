/*
 * A client-side employee whose login, job and lunch state change through non-destructive copies.
 * The login, logout and job-state methods build those copies, and CanDeductLunch compares
 * timestamps with today. Changes raise PropertyChanged so bound views refresh.
 */
using Cyrodor.Client.Data.Enums;
using Cyrodor.Domain.Models;

using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cyrodor.Client.Data.Models;
public record ClientEmployee : Employee, INotifyPropertyChanged
{
    public new event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Backing fields are readonly, so these values change only through init, which runs in an
    /// initializer or a with expression.
    /// </summary>
    private readonly bool loggedIn;
    public bool IsLoggedIn
    {
        get => loggedIn;
        init { if (loggedIn != value) { loggedIn = value; OnPropertyChanged(); } }
    }

    private readonly DateTime? loggedOutTime;
    public DateTime? LoggedOutTime
    {
        get => loggedOutTime;
        init { if (loggedOutTime != value) { loggedOutTime = value; OnPropertyChanged(); } }
    }

    /// <summary>
    /// A new employee starts off the job, which makes ShouldBeEnabled true.
    /// </summary>
    private readonly EmployeeState jobState = EmployeeState.OffJob;
    public EmployeeState JobState
    {
        get => jobState;
        init
        {
            // ShouldBeEnabled derives from JobState, so it is announced alongside it.
            if (jobState != value) { jobState = value; OnPropertyChanged(nameof(ShouldBeEnabled)); OnPropertyChanged(); }
        }
    }

    public bool ShouldBeEnabled => JobState == EmployeeState.OffJob;

    private readonly DateTime? lastHeatStressAcknowledgement;
    public DateTime? LastHeatStressAcknowledgement
    {
        get => lastHeatStressAcknowledgement;
        init { if (lastHeatStressAcknowledgement != value) { lastHeatStressAcknowledgement = value; OnPropertyChanged(); } }
    }

    private readonly DateTime? lastLunchQuestionAffirmative;
    public DateTime? LastLunchQuestionAffirmative
    {
        get => lastLunchQuestionAffirmative;
        init { if (lastLunchQuestionAffirmative != value) { lastLunchQuestionAffirmative = value; OnPropertyChanged(); } }
    }

    private readonly DateTime? lastLunchTimeDeduction;
    public DateTime? LastLunchTimeDeduction
    {
        get => lastLunchTimeDeduction;
        init { if (lastLunchTimeDeduction != value) { lastLunchTimeDeduction = value; OnPropertyChanged(); } }
    }

    /// <summary>
    /// Unlike the other state, selection is mutable in place.
    /// </summary>
    private bool _isSelected;

    public bool IsSelected
    {
        get { return _isSelected; }
        set { if (_isSelected != value) { _isSelected = value; OnPropertyChanged(); } }
    }

    /// <summary>
    /// A with expression copies every field, including the PropertyChanged subscribers, so the init
    /// setters notify them with the new copy as sender.
    /// </summary>
    public ClientEmployee Login() => this with { IsLoggedIn = true };
    public ClientEmployee Logout() => this with { IsLoggedIn = false, LoggedOutTime = DateTime.Now };
    /// <summary>
    /// Toggles: OnJob becomes OffJob, and any other state becomes OnJob.
    /// </summary>
    public ClientEmployee UpdateJobState() => this with { JobState = JobState is EmployeeState.OnJob ? EmployeeState.OffJob : EmployeeState.OnJob };

    /// <summary>
    /// True only if lunch was affirmed today and no deduction happened today. Example: affirmed
    /// today with the last deduction yesterday gives true; with a deduction today it gives false.
    /// </summary>
    public bool CanDeductLunch()
    {
        if (LastLunchQuestionAffirmative.HasValue)
        {
            if (LastLunchQuestionAffirmative.Value.Date == DateTime.Today.Date)
            {
                if (LastLunchTimeDeduction.HasValue)
                {
                    return LastLunchTimeDeduction.Value.Date < DateTime.Today.Date;
                }

                return true;
            }
        }

        return false;
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
