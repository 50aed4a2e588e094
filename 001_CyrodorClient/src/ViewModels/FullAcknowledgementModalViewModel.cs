/*
 * Holds the language chosen for the full heat stress acknowledgement and gives the label text that
 * matches it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;

namespace Cyrodor.Client.ViewModels;

public class FullAcknowledgementModalViewModel : INotifyPropertyChanged
{
    private Language _selectedLanguage = Language.English;

    public Language SelectedLanguage
    {
        get => _selectedLanguage;
        set
        {
            if (_selectedLanguage == value) {
                    return;
                }

            _selectedLanguage = value;

            // HeatStressLabel is derived from the language, so its change is raised as well, ahead
            // of SelectedLanguage itself.
            OnPropertyChanged(nameof(HeatStressLabel));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// A new list is built on each read, always in this fixed order, with English first to match
    /// the default.
    /// </summary>
    public List<Language> LanguageOptions =>
    [
        Language.English,
        Language.Spanish,
        Language.Creole,
        Language.Filipino,
        Language.Burmese
    ];

    public string HeatStressLabel
    {
        get
        {
            // Each listed language maps to its LanguageLabel text; any other value throws
            // ArgumentOutOfRangeException.
            return SelectedLanguage switch
            {
                Language.English => LanguageLabel.English,
                Language.Spanish => LanguageLabel.Spanish,
                Language.Creole => LanguageLabel.Creole,
                Language.Filipino => LanguageLabel.Filipino,
                Language.Burmese => LanguageLabel.Burmese,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
