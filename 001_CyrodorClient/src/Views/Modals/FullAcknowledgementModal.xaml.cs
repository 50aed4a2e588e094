/*
 * Shows a modal page bound to a view model from the injected factory, and closes it by popping the
 * modal navigation stack.
 */
namespace Cyrodor.Client.Views.Modals;

using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;

public partial class FullAcknowledgementModal : ContentPage
{
    /// <summary>
    /// Null whenever the binding context is not this view model type.
    /// </summary>
    public FullAcknowledgementModalViewModel? ViewModel => BindingContext as FullAcknowledgementModalViewModel;

    public FullAcknowledgementModal(ViewModelFactory viewModelFactory)
    {
        InitializeComponent();

        BindingContext = viewModelFactory.Get<FullAcknowledgementModalViewModel>();
    }

    /// <summary>
    /// Async void because it is an event handler.
    /// </summary>
    private async void CloseModal(object sender, EventArgs e)
    {
        LanguagePicker.Unfocus();

        // when we hit modal done close it
        await Navigation.PopModalAsync();
    }
}
