/*
 * Edits the comment for a work order's open jobs. InitAsync loads the comment of the first active
 * or paused job for WorkOrderId, and SaveComment writes Comment onto every active or paused job
 * for that order. WorkOrderId must be set before either call.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.ViewModels;

public class AddCommentViewModel: INotifyPropertyChanged
{
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private int _workOrderId;
    private string _comment;
    public event PropertyChangedEventHandler PropertyChanged;

    public int WorkOrderId
    {
        get => _workOrderId;
        set
        {
            if (_workOrderId == value) return;
            _workOrderId = value;
            OnPropertyChanged(nameof(WorkOrderId));
        }
    }

    public string Comment
    {
        get => _comment;
        set
        {
            // Ordinal comparison means a change of letter case alone still raises PropertyChanged.
            if (string.Equals(_comment, value, StringComparison.Ordinal)) return;
            _comment = value;
            OnPropertyChanged(nameof(Comment));
        }
    }

    public AddCommentViewModel(IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext)
    {
        _readContext = readContext;
        _writeContext = writeContext;
    }

    public async Task InitAsync()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        var existingJob = await readContext.Jobs.FirstOrDefaultAsync(i => i.WorkOrderId == WorkOrderId && (i.Status == JobStatus.Active || i.Status == JobStatus.Paused));
        // When no active or paused job exists, Comment becomes null.
        Comment = existingJob?.Comment;
    }

    public async Task SaveComment()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        // These entities come from the read context, so the write context does not track them
        // until UpdateRange attaches them.
        var matchingJobs = await readContext.Jobs
            .Where(i => i.WorkOrderId == WorkOrderId
                        && (i.Status == JobStatus.Active || i.Status == JobStatus.Paused))
            .ToListAsync();

        var updatedJobs = new List<ClientJobEntry>();
        // The value AddComment returns is what gets saved, not the loaded job itself.
        matchingJobs.ForEach(job => updatedJobs.Add(job.AddComment(Comment)));

        // UpdateRange marks each entry as modified, so all its columns are written. With no
        // matching jobs, SaveChangesAsync writes nothing.
        writeContext.UpdateRange(updatedJobs);
        await writeContext.SaveChangesAsync();
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
