/*
 * Adds an employee fetched from the remote employee service to the local crew table, and checks
 * whether an employee id is already stored there. Each method opens its own short-lived context
 * from a factory: reads go through the read context and writes through the write context.
 * EmployeeId is a bindable wrapper over the private EmpId. IsBusy is a plain bindable flag that no
 * method here sets.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.ViewModels;

public class AddCrewMemberViewModel : INotifyPropertyChanged
{
    private readonly ApiEmployeeService _apiEmployeeService;
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private bool _isBusy;

    private int? _employeeId;

    public event PropertyChangedEventHandler? PropertyChanged;

    public AddCrewMemberViewModel(ApiEmployeeService apiEmployeeService, IDbContextFactory<CyrodorReadContext> readContext,
        IDbContextFactory<CyrodorWriteContext> writeContext)
    {
        _apiEmployeeService = apiEmployeeService;
        _readContext = readContext;
        _writeContext = writeContext;
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value) {
                    return;
                }

            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    private int? EmpId
    {
        get => _employeeId;
        set
        {
            if (_employeeId == value) {
                    return;
                }

            _employeeId = value;
            OnPropertyChanged(nameof(EmployeeId));
            OnPropertyChanged(nameof(EmpId));
        }
    }

    /// <summary>
    /// Setting EmployeeId goes through EmpId, which already raises EmployeeId, so listeners get
    /// that event twice for one change; setting the same value raises nothing.
    /// </summary>
    public int? EmployeeId
    {
        get => EmpId;
        set
        {
            if (EmployeeId == value) {
                    return;
                }

            if (EmpId != value)
            {
                EmpId = value;
                OnPropertyChanged(nameof(EmployeeId));
            }
        }
    }

    /// <summary>
    /// Returns null without touching the database when the service yields no employee; otherwise it
    /// stores the fetched object as a new row and returns that same instance. It does not look for
    /// an existing row first, so EmployeeAlreadyAdded is the separate check for that.
    /// </summary>
    public async Task<ClientEmployee?> AddCrewMember(int employeeId)
    {
        await using var writeContext = await _writeContext.CreateDbContextAsync();

        try
        {
            var employee = await _apiEmployeeService.GetEmployee(employeeId, false);
            if (employee == null) {
                    return null;
                }

            await writeContext.AddAsync(employee);
            await writeContext.SaveChangesAsync();

            return employee;
        }
        finally
        {
            await writeContext.DisposeAsync();
        }
    }
    
    public async Task<bool> EmployeeAlreadyAdded(int employeeId)
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        try
        {
            // An employee counts as added when a crew row has an Id equal to employeeId.
            var exists = await readContext.CrewMembers.FirstOrDefaultAsync(i => i.Id == employeeId);
            return exists != null;
        }
        finally
        {
            await readContext.DisposeAsync();
        }
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
