/*
 * Keeps an observable list of the locally queued work orders, each shown with IsQueued set, and
 * removes one entry or all of them from both the list and the local database. Reads go through a
 * context from the read factory, and deletions go through a separate context from the write
 * factory.
 */
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Domain.Dtos;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Dtos;

namespace Cyrodor.Client.ViewModels;
public class QueuedWorkOrdersViewModel : INotifyPropertyChanged
{
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;

    /// <summary>
    /// The same collection instance is kept; InitAsync clears and refills it, so bound views keep
    /// their reference.
    /// </summary>
    private readonly ObservableCollection<DispatchWorkOrderData> _workOrders = [];
    public ObservableCollection<DispatchWorkOrderData> WorkOrders {
        get => _workOrders;
        init
        {
            if (Equals(_workOrders, value)) return;
            _workOrders = value;
            OnPropertyChanged();
        }
    }


    public QueuedWorkOrdersViewModel(IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext)
    {
        _readContext = readContext;
        _writeContext = writeContext;
        // The load is started but not awaited, so WorkOrders can still be empty when the
        // constructor returns.
        InitAsync();
    }

    public async Task InitAsync()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        var items = await readContext.QueuedWorkOrders.ToListAsync();
        WorkOrders.Clear();
        // Each stored row is converted to the dispatch shape and copied with IsQueued true.
        items.ForEach(wo => WorkOrders.Add(wo.ToDispatchWorkOrder() with { IsQueued = true }) );
    }

    public async Task RemoveFromQueueAsync(DispatchWorkOrderData item)
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        // If the item is not in the list, nothing changes, including the database.
        var index = WorkOrders.IndexOf(item);

        if (index != -1)
        {
            WorkOrders[index] = item with { IsQueued = false };
            WorkOrders.RemoveAt(index);
            // The row loaded here by the read context is handed to the write context, which marks
            // it deleted.
            var workOrder = await readContext.QueuedWorkOrders.FirstOrDefaultAsync(i => i.WorkOrderId == item.WorkOrderId);

            if (workOrder is not null)
            {
                writeContext.Remove(workOrder);
                await writeContext.SaveChangesAsync();
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));


    public async void ClearQueue()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        // The list is emptied before the rows are loaded and deleted from the database.
        WorkOrders.Clear();
        var workOrders = await readContext.QueuedWorkOrders.ToListAsync();
        writeContext.RemoveRange(workOrders);
        await writeContext.SaveChangesAsync();
    }
}
