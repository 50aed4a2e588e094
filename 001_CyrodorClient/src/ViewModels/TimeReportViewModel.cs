/*
 * Loads the jobs of the last seven days, today included, into Jobs for a time report, with the
 * newest start first. The constructor starts the load through a read context factory. Each load
 * assigns a new list, which raises PropertyChanged.
 */
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Interfaces;
using Cyrodor.Domain.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cyrodor.Client.ViewModels;

public class TimeReportViewModel : INotifyPropertyChanged
{
    #region Private Fields

    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private List<ClientJobEntry> jobs = [];

    #endregion

    #region Public Events

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion

    #region Public Properties

    public List<ClientJobEntry> Jobs
    {
        get => jobs;
        set
        {
            // Reference comparison, so the fresh list from each load always raises the event.
            if (Equals(jobs, value))
            {
                return;
            }

            jobs = value;
            OnPropertyChanged(nameof(Jobs));
        }
    }
    #endregion

    #region Constructors

    public TimeReportViewModel(IDbContextFactory<CyrodorReadContext> readContext)
    {
        _readContext = readContext;
        InitAsync();
    }

    public async Task InitAsync()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();

        var today = DateTime.Today;
        // This bound is midnight six days before today, so the week is today and the six whole days
        // before it. Any hour today gives the same bound.
        var weekAgo = today.AddDays(-6).Date;

        // Jobs with Unknown status are left out, and there is no upper bound, so jobs starting
        // later than now are included too. EF Core composes the filters and the sort into one
        // query, so putting OrderByDescending before the date Where does not change the result.
        var jobEntries = await readContext.Jobs.Where(i => i.Status != JobStatus.Unknown).OrderByDescending(i => i.StartTime).Where(i => i.StartTime >= weekAgo).ToListAsync();
        Jobs = jobEntries;
    }

    #endregion

    #region Protected Methods

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
