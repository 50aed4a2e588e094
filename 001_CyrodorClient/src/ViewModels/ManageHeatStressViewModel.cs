/*
 * Builds the heat stress review list for binding and lets a user resend one stored
 * acknowledgement. A refresh reads all crew members from the local read database and sends their
 * ids to the acknowledgement API service. It then checks each incomplete result against
 * acknowledgements stored locally and adds the employee groups, sorted by name. Resending posts a
 * stored entry to the API, updates the employee, deletes the local entry in one save, and
 * refreshes. IsBusy and BusyMessage are set at the start of each operation and cleared in its
 * finally block.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.ViewModels;

public class ManageHeatStressViewModel : INotifyPropertyChanged
{
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private readonly ITelemetryData _telemetryData;
    private readonly ApiHeatStressAcknowledgementService _apiHeatStressAcknowledgementService;

    /// <summary>
    /// The same collection instance is kept, and a refresh clears and refills it, so bindings see
    /// item changes rather than a property change.
    /// </summary>
    private readonly ObservableCollection<EmployeeHeatStressCheck> _heatStressResults = [];
    public ObservableCollection<EmployeeHeatStressCheck> HeatStressResults
    {
        get => _heatStressResults;
        init
        {
            if (Equals(_heatStressResults, value)) return;
            _heatStressResults = value;
            OnPropertyChanged();
        }
    }

    public ICommand ToggleGroupCommand { get; }

    private bool _isBusy;
    public bool IsBusy
    {
        get => _isBusy;
        set { if (_isBusy != value) { _isBusy = value; OnPropertyChanged(); } }
    }

    private string _busyMessage;
    public string BusyMessage
    {
        get => _busyMessage;
        set { if (!string.Equals(_busyMessage, value, StringComparison.Ordinal)) { _busyMessage = value; OnPropertyChanged(); } }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    
    
    public ManageHeatStressViewModel(
        IDbContextFactory<CyrodorReadContext> readContext, 
        IDbContextFactory<CyrodorWriteContext> writeContext, 
        ITelemetryData telemetryData, 
        ApiHeatStressAcknowledgementService apiHeatStressAcknowledgementService)
    {
        _readContext = readContext;
        _writeContext = writeContext;
        _telemetryData = telemetryData;
        _apiHeatStressAcknowledgementService = apiHeatStressAcknowledgementService;
        // The constructor returns before this first load finishes, and IsBusy reports the load
        // while it runs.
        InitAsync();

        ToggleGroupCommand = new Command<EmployeeHeatStressCheck>(ToggleGroup); 
    }

    private async Task InitAsync()
    {
        await RefreshResultsAsync();
    }

    public async Task RefreshResultsAsync()
    {
        try
        {
            IsBusy = true;
            BusyMessage = "Retrieving Heat Stress Data...";
            
            await using var readContext = await _readContext.CreateDbContextAsync();

            // If a later step throws, the list keeps only the groups added before the failure.
            HeatStressResults.Clear();

            var employees = await readContext.CrewMembers.ToListAsync();

            var employeeIds = employees.Select(i => i.Id).ToList();

            var apiResults = await _apiHeatStressAcknowledgementService.CheckHeatStressAcknowledgements(employeeIds);

            var entries = await readContext.HeatStressAcknowledgements
                .Where(i => employeeIds.Contains(i.EmployeeId))
                .ToListAsync();


            foreach (var group in apiResults.OrderBy(i => i.EmployeeName))
            {
                for (int i = 0; i < group.Results.Count; i++)
                {
                    var result = group.Results[i];
                    
                    // A local entry on the same calendar day turns an incomplete result into
                    // IgnorePrompt if that entry was stored as IgnorePrompt, and into ReadyToSave
                    // for any other stored status. A result with a null Date matches no entry.
                    if (result.Status == HeatStressStatus.IncompleteEntry)
                    {
                        var entry = entries.FirstOrDefault(i =>
                            i.EmployeeId == result.EmployeeId && i.AcknowledgementDateTime.Date == result.Date?.Date);
                        
                        if (entry is not null)
                        {
                            // Records are replaced through `with` and written back by index, which
                            // is why an indexed loop is used instead of foreach.
                            group.Results[i] = result with {Status = entry.Status is HeatStressStatus.IgnorePrompt ? HeatStressStatus.IgnorePrompt : HeatStressStatus.ReadyToSave};
                        }
                    }
                }

                // Sorting happens after the status changes, and null dates sort ahead of all real
                // dates.
                group.Results = group.Results.OrderBy(r => r.Date).ToList();
                
                HeatStressResults.Add(group);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            IsBusy = false;
            BusyMessage = string.Empty;
        }
    }

    /// <summary>
    /// A null group is ignored.
    /// </summary>
    private void ToggleGroup(EmployeeHeatStressCheck group)
    {
        if (group is null) return;
        group.IsExpanded = !group.IsExpanded;
    }
    
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    
    public async Task ResendEntry(EmployeeHeatStressResults model)
    {
        try
        {
            IsBusy = true;
            BusyMessage = "Resending Entry...";
            
            await using var readContext = await _readContext.CreateDbContextAsync();
            await using var writeContext = await _writeContext.CreateDbContextAsync();

            // A null Date becomes DateTime.MinValue, so it only matches entries stamped on that
            // first day.
            var entry = await readContext.HeatStressAcknowledgements.FirstOrDefaultAsync(i => i.EmployeeId == model.EmployeeId && i.AcknowledgementDateTime.Date == model.Date.GetValueOrDefault().Date);

            if (entry is not null)
            {
                // Only a copy with Id zero is sent, so the tracked entry keeps its key for the
                // Remove below.
                await _apiHeatStressAcknowledgementService.CreateHeatStressAcknowledgements([entry with {Id = 0}]);
                // This text is set only after the API call returns without throwing.
                _telemetryData.HasLocalHeatStressAck = "False - Manually Submitted Successfully";

                var employee = await readContext.CrewMembers.FirstOrDefaultAsync(i => i.Id == entry.EmployeeId);

                // The employee's last acknowledgement time (when still in the crew) and the removal
                // of the stored entry are saved together.
                if (employee is not null)
                    writeContext.Update(employee with { LastHeatStressAcknowledgement = DateTime.Now });
                
                writeContext.Remove(entry);
                
                await writeContext.SaveChangesAsync();
            
                // RefreshResultsAsync sets its own busy message and clears IsBusy when it ends,
                // before this method's finally runs.
                await RefreshResultsAsync();
            }

        }
        catch (Exception e)
        {
            // Any exception from the lookup, the API call or the save ends here, so nothing is
            // removed locally.
            _telemetryData.HasLocalHeatStressAck = "True - Failed to Submit Manually";
        }
        finally
        {
            IsBusy = false;
            BusyMessage = string.Empty;
        }
    }
    
    public async Task<ClientEmployee> GetEmployeeForAcknowledgement(EmployeeHeatStressResults model)
    {
        await using var readContext = await _readContext.CreateDbContextAsync();
        // Returns null when no crew member has the model's employee id.
        return await readContext.CrewMembers.FirstOrDefaultAsync(i => i.Id == model.EmployeeId);
    }
}
