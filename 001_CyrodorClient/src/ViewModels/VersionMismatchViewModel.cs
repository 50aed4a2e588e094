/*
 * Builds a message showing the installed app build next to the minimum version required for the
 * logged-in crew member's location. InitAsync loads that user through a fresh read context,
 * fetches the location's values from the config service, and assigns VersionMismatch, whose setter
 * raises PropertyChanged so bound views refresh.
 */
using System.ComponentModel;
using Microsoft.EntityFrameworkCore;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.ViewModels;
public class VersionMismatchViewModel : INotifyPropertyChanged
{
    #region variables

    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly ApiLocationBasedConfigService _apiLocationBasedConfigService;
    private string? _versionMismatch;

    #endregion

    #region properties
    public event PropertyChangedEventHandler? PropertyChanged;

    public string? VersionMismatch
    {
        get { return _versionMismatch; }
        set
        {
            // Ordinal equality skips the notification when the text is unchanged, including null
            // to null.
            if (string.Equals(_versionMismatch, value, StringComparison.Ordinal))
                return;
            _versionMismatch = value;
            OnPropertyChanged(nameof(VersionMismatch));
        }
    }
    #endregion

    #region constructor

    public VersionMismatchViewModel(IDbContextFactory<CyrodorReadContext> readContext, ApiLocationBasedConfigService apiLocationBasedConfigService)
    {
        _readContext = readContext;
        _apiLocationBasedConfigService = apiLocationBasedConfigService;
    }
	#endregion

	#region methods

	public async Task InitAsync()
    {
       await using var readContext = await _readContext.CreateDbContextAsync();

        // FirstAsync throws when no crew member is marked logged in, so InitAsync needs one to
        // exist.
        var user = await readContext.CrewMembers.FirstAsync(i => i.IsLoggedIn);

        var locationId = user.LocationId;

        var locationValues = await _apiLocationBasedConfigService.GetLocationValues(locationId);

        int minVersion = locationValues.VersionCode;

        // Both values are only placed in the text; nothing here compares them.
        string currentBuild = VersionTracking.CurrentBuild;

        VersionMismatch = $"Your current version: {currentBuild}. Minimum required version: {minVersion}";
    }

	protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
		=> PropertyChanged?.Invoke(this, new(propertyName));
	#endregion
}
