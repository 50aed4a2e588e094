/*
 * Shows a page for one work order's material, backed by a view model from the factory. The
 * constructor sets the work order id and starts loading. Save stays on the page with a translated
 * alert if saving fails, or returns to the previous page if it succeeds; Cancel returns without
 * saving.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Client.Views;

public partial class MaterialPage : ContentPage
{
    // Properties
    public MaterialViewModel ViewModel => BindingContext as MaterialViewModel;

    // Constructors
    public MaterialPage(ViewModelFactory viewModelFactory, MaterialPageOptions options)
    {
        InitializeComponent();

        BindingContext = viewModelFactory.Get<MaterialViewModel>();
        // Assigned before InitAsync is called, so the id is already set when loading starts.
        ViewModel.WorkOrderId = options.WorkOrderId;

        // Not awaited, so the constructor returns while loading may still be running.
        InitAsync();
    }

    // Methods
    private async Task InitAsync()
    {
        await ViewModel.InitAsync();
    }

    private async void OnCancelClicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private async void OnSaveClicked(object sender, EventArgs e)
    {
        var materialSaved = await ViewModel.SaveMaterial();
        // On failure the page stays open, so the user can try again or cancel.
        if (!materialSaved)
        {
            await DisplayAlert(
                TranslateHelper.Translate("ErrorSavingTitle"),
                TranslateHelper.Translate("ErrorSavingMessage"),
                TranslateHelper.Translate("InfoMessageOkay"));
            return;
        }

        await Navigation.PopAsync();
    }
}
