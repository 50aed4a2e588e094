/*
 * Loads and saves the dispatch filter preferences of the logged-in employee: text filters for
 * service, customer and crew foreman, a memo toggle, and that employee's security locations. The
 * constructor starts InitAsync without awaiting it. InitAsync fills the bindable properties from
 * the first DispatchFilter row, and SaveFilterPreferences writes the current property values back
 * as that row. The Show*Field and ShowLocations flags only drive the view and are neither loaded
 * nor saved.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.ViewModels;

public class DispatchFilterViewModel : INotifyPropertyChanged
{
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    /// <summary>
    /// Loaded for the logged-in employee and written back in full on save, so changes the view
    /// makes to these objects are persisted.
    /// </summary>
    private List<SecurityLocation> _securityLocations = [];
    /// <summary>
    /// Keeps the row read by InitAsync; saving does not replace it.
    /// </summary>
    private DispatchFilter? _dispatchFilter;
    private string? _customerFilter;
    private string? _serviceFilter;
    private string? _crewForemanFilter;
    private bool _showLocations;
    private bool _showCustomerField = true;
    private bool _showServiceField = true;
    private bool _showCrewForemanField = true;
    private bool _showMemo;


    public event PropertyChangedEventHandler? PropertyChanged;

    public DispatchFilterViewModel(IDbContextFactory<CyrodorReadContext> readContext,
        IDbContextFactory<CyrodorWriteContext> writeContext)
    {
        _readContext = readContext;
        _writeContext = writeContext;
        InitAsync();
    }

    public List<SecurityLocation> SecurityLocations
    {
        get => _securityLocations;
        set
        {
            if (Equals(_securityLocations, value)) {
                    return;
                }

            _securityLocations = value;
            OnPropertyChanged();
        }
    }

    public DispatchFilter? DispatchFilter
    {
        get => _dispatchFilter;
        set
        {
            if (_dispatchFilter == value) {
                    return;
                }

            _dispatchFilter = value;
            OnPropertyChanged();
        }
    }

    public string? CustomerFilter
    {
        get => _customerFilter;
        set
        {
            if (string.Equals(_customerFilter, value, StringComparison.Ordinal)) {
                    return;
                }

            _customerFilter = value;
            OnPropertyChanged();
        }
    }

    public string? ServiceFilter
    {
        get => _serviceFilter;
        set
        {
            if (string.Equals(_serviceFilter, value, StringComparison.Ordinal)) {
                    return;
                }

            _serviceFilter = value;
            OnPropertyChanged();
        }
    }

    public string? CrewForemanFilter
    {
        get => _crewForemanFilter;
        set
        {
            if (string.Equals(_crewForemanFilter, value, StringComparison.Ordinal)) {
                    return;
                }

            _crewForemanFilter = value;
            OnPropertyChanged();
        }
    }

    public bool ShowLocations
    {
        get => _showLocations;
        set
        {
            if (_showLocations == value) {
                    return;
                }

            _showLocations = value;
            OnPropertyChanged();
        }
    }

    public bool ShowCustomerField
    {
        get => _showCustomerField;
        set
        {
            if (_showCustomerField == value) {
                    return;
                }

            _showCustomerField = value;
            OnPropertyChanged();
        }
    }

    public bool ShowServiceField
    {
        get => _showServiceField;
        set
        {
            if (_showServiceField == value) {
                    return;
                }

            _showServiceField = value;
            OnPropertyChanged();
        }
    }

    public bool ShowCrewForemanField
    {
        get => _showCrewForemanField;
        set
        {
            if (_showCrewForemanField == value) {
                    return;
                }

            _showCrewForemanField = value;
            OnPropertyChanged();
        }
    }

    public bool ShowMemo
    {
        get => _showMemo;
        set
        {
            if (_showMemo == value) {
                    return;
                }

            _showMemo = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Needs a logged-in crew member: FirstAsync throws InvalidOperationException when no row is
    /// marked IsLoggedIn. Locations come back sorted by Name.
    /// </summary>
    public async Task InitAsync()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        try
        {
            var loggedInEmployee = await readContext.CrewMembers.FirstAsync(i => i.IsLoggedIn);

            var locations = await readContext.SecurityLocations
                .Where(i => i.EmployeeId == loggedInEmployee.Id)
                .OrderBy(i => i.Name)
                .ToListAsync();

            SecurityLocations = locations;

            // Only the first filter row is used, so the table is treated as holding a single
            // preferences row.
            var filter = await readContext.DispatchFilters.FirstOrDefaultAsync();

            DispatchFilter = filter;

            // With no stored filter the text filters stay null and ShowMemo stays false; a stored
            // ShowMemo of null also reads as false.
            if (DispatchFilter != null)
            {
                ServiceFilter = DispatchFilter.Service;
                CustomerFilter = DispatchFilter.Customer;
                CrewForemanFilter = DispatchFilter.CrewForeman;
                ShowMemo = DispatchFilter.ShowMemo ?? false;
            }
        }
        finally
        {
            await readContext.DisposeAsync();
        }
    }

    /// <summary>
    /// Reads the current row through the read context only to learn its Id, then writes a new
    /// object through the write context, so the write context never tracks two instances with the
    /// same key.
    /// </summary>
    public async Task SaveFilterPreferences()
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        await using var writeContext = await _writeContext.CreateDbContextAsync();
        try
        {
            var currentFilter = await readContext.DispatchFilters.FirstOrDefaultAsync();
            
            // Example: a stored row with Id 4 gives a new object with Id 4 that replaces it; with
            // no stored row the Id stays 0 and a new row is inserted.
            var newFilter = new DispatchFilter
            {
                Id = currentFilter?.Id ?? 0,
                Service = ServiceFilter,
                Customer = CustomerFilter,
                CrewForeman = CrewForemanFilter,
                ShowMemo = ShowMemo
            };

            // UpdateRange marks every loaded location as modified, so all of them are written
            // whether or not they changed.
            writeContext.UpdateRange(SecurityLocations);

            if (currentFilter != null) {
                    writeContext.Update(newFilter);
            }
            else {
                    await writeContext.AddAsync(newFilter);
            }

            // The locations and the filter row are saved in one call.
            await writeContext.SaveChangesAsync();
        }
        finally
        {
            await readContext.DisposeAsync();
        }
    }

    /// <summary>
    /// Called without an argument, it uses the calling member's name as the property name.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
