using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Cyrodor.Client.Services;

/// <summary>
/// The app's texts by key (Resources/AppResources.resx) in the chosen culture. XAML binds to
/// "[Key]" on the one instance, so changing the culture refreshes every text on screen.
/// </summary>
public class LocalizationResourceManager : INotifyPropertyChanged
{
    private readonly ResourceManager _resources = new("Cyrodor.Client.Resources.AppResources", typeof(LocalizationResourceManager).Assembly);
    private CultureInfo _culture = CultureInfo.CurrentUICulture;

    public static LocalizationResourceManager Instance { get; } = new();

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The text for the key, or null when the key has none.
    /// </summary>
    public object this[string key] => _resources.GetString(key, _culture);

    public void SetCulture(CultureInfo culture)
    {
        _culture = culture;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
}
