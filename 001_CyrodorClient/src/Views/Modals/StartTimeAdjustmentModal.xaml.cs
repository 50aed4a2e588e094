using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Views.Modals;

public partial class StartTimeAdjustmentModal : ContentPage
{
    public StartTimeAdjustmentViewModel ViewModel =>
        BindingContext as StartTimeAdjustmentViewModel;

    public StartTimeAdjustmentModal(ViewModelFactory viewModelFactory, Data.Models.StartTimeAdjustmentPageOptions options)
    {
        InitializeComponent();
        BindingContext = viewModelFactory.Get<StartTimeAdjustmentViewModel>();
        ViewModel.WorkOrderId = options.WorkOrderId;
        InitAsync();
    }

    public async Task InitAsync()
    {
        await ViewModel.InitAsync();
    }

    private async void OnDoneClicked(object sender, EventArgs e)
    {
        ViewModel.IsBusy = true;  // Set the loading state
        await ViewModel.UpdateJobs();  // Proceed with the update
        ViewModel.IsBusy = false;
        await Navigation.PopAsync();  // Close the modal
    }

    private async void OnCancelClicked(object sender, EventArgs e)
    {
        // Handle the cancel button press (optional: close the modal)
        await Navigation.PopAsync();  // Close the modal
    }
}
