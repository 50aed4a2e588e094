/*
 * Deletes one locally stored employee. The caller first sets EmployeeToRemove, then
 * RemoveCrewMember removes that entity through a newly created write context and saves at once.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.ViewModels;

public class RemoveLocalEmployeeModalViewModel(IDbContextFactory<CyrodorWriteContext> writeContext) : INotifyPropertyChanged
{
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext = writeContext;
    
    public event PropertyChangedEventHandler? PropertyChanged;
    
    private ClientEmployee _employeeToRemove;
    
    public ClientEmployee EmployeeToRemove
    {
        get => _employeeToRemove;
        set
        {
            // Reference comparison, so only assigning the same instance skips the change
            // notification.
            if (_employeeToRemove == value) return;
            _employeeToRemove = value;
            OnPropertyChanged();
        }
    }
    
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    
    public async Task RemoveCrewMember()
    {
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        // The context is new and has not loaded this entity, so EF Core attaches it and marks it
        // Deleted. The delete therefore depends on its key matching a stored row.
        writeContext.Remove(EmployeeToRemove);
        await writeContext.SaveChangesAsync();
    }
}
