/*
 * Lists the crew members stored locally and uploads them to the server. The constructor starts the
 * first load without awaiting it, so the list can still be empty right after construction, and
 * errors from that load are not observed. RefreshCrewAsync reloads the same collection instance,
 * so bindings to AvailableCrew stay attached.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.ViewModels;

public class ManageCrewViewModel : INotifyPropertyChanged
{
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly ApiEmployeeService _apiEmployeeService;

    public event PropertyChangedEventHandler? PropertyChanged;

    public ObservableCollection<ClientEmployee> AvailableCrew
    {
        get => _availableCrew;
        init
        {
            // The init accessor runs only during object initialization; later changes come from
            // RefreshCrewAsync mutating the collection.
            if (Equals(_availableCrew, value)) return;
            _availableCrew = value;
            OnPropertyChanged(nameof(AvailableCrew));
        }
    }

    private readonly ObservableCollection<ClientEmployee> _availableCrew = new ObservableCollection<ClientEmployee>();

    public ManageCrewViewModel(IDbContextFactory<CyrodorReadContext> readContext, ApiEmployeeService apiEmployeeService)
    {
        _readContext = readContext;
        _apiEmployeeService = apiEmployeeService;

        // Fire-and-forget: the returned task is discarded.
        InitAsync();
    }

    private async Task InitAsync()
    {
        await RefreshCrewAsync();
    }

    /// <summary>
    /// Clears the list and refills it one item at a time, raising a collection change for each, so
    /// the list is briefly empty.
    /// </summary>
    public async Task RefreshCrewAsync()
    {
        await using CyrodorReadContext readContext = await _readContext.CreateDbContextAsync();
        var crew = await readContext.CrewMembers.ToListAsync();
        AvailableCrew.Clear();
        crew.ForEach(emp => AvailableCrew.Add(emp));
    }
    
    /// <summary>
    /// The logged-in member's id is sent apart from the rest. If nobody is logged in, First throws,
    /// the catch swallows it and nothing is uploaded. If several are marked, only the first one
    /// counts. Success means the server returned as many entries as were sent.
    /// </summary>
    public async Task<bool> UploadCrew()
    {
        try
        {
            await using CyrodorReadContext readContext = await _readContext.CreateDbContextAsync();
            var availableCrew = await readContext.CrewMembers.ToListAsync();
            var currentLoggedInUser = availableCrew.First(i => i.IsLoggedIn);
            var otherCrew = availableCrew.Where(i => !i.IsLoggedIn).ToList();
            var uploadResponse = await _apiEmployeeService.UploadCrew(currentLoggedInUser.Id, otherCrew);
            // A null response never equals the count, so it returns false.
            return otherCrew.Count == uploadResponse?.Count;
        }
        catch (Exception)
        {
            return false;
        }
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
