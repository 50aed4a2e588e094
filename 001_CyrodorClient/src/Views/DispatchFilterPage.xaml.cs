/*
 * Code-behind for a filter page: it binds a factory-made view model, starts its initialization,
 * flips its visibility flags from UI events, and saves filter preferences before leaving.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Views;

public partial class DispatchFilterPage : ContentPage
{
	public DispatchFilterViewModel ViewModel => BindingContext as DispatchFilterViewModel;
	public DispatchFilterPage(ViewModelFactory viewModelFactory)
	{
		InitializeComponent();
		BindingContext = viewModelFactory.Get<DispatchFilterViewModel>();
		InitAsync();

	}

	private async Task InitAsync()
	{
		await ViewModel.InitAsync();
	}

	private async void CloseFilterPage(object sender, EventArgs e)
	{
		// Saving is awaited before popping, so the page leaves only after the preferences are
		// written.
		await ViewModel.SaveFilterPreferences();
		await this.Navigation.PopAsync();

	}

	/// <summary>
	/// Each handler below inverts one view-model flag, so a second event undoes the first.
	/// </summary>
	private void ShowLocationGrid(object sender, EventArgs e)
	{
		ViewModel.ShowLocations = !ViewModel.ShowLocations;
	}

    private void ShowCustomerFilter(object sender, EventArgs e)
    {
        ViewModel.ShowCustomerField = !ViewModel.ShowCustomerField;
    }

    private void ShowServiceFilter(object sender, EventArgs e)
    {
        ViewModel.ShowServiceField = !ViewModel.ShowServiceField;
    }

    private void ShowCrewForemanFilter(object sender, EventArgs e)
    {
        ViewModel.ShowCrewForemanField = !ViewModel.ShowCrewForemanField;
    }
}
