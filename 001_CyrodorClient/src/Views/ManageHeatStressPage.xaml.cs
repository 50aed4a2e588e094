using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Views.Modals;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.Views;

public partial class ManageHeatStressPage : ContentPage
{
	private readonly PageFactory _pageFactory;

	public ManageHeatStressViewModel ViewModel => BindingContext as ManageHeatStressViewModel;

	public ManageHeatStressPage(PageFactory pageFactory, ViewModelFactory viewModelFactory)
	{
		InitializeComponent();
		_pageFactory = pageFactory;
		BindingContext = viewModelFactory.Get<ManageHeatStressViewModel>();
	}

	private void OnGroupTapped(object sender, TappedEventArgs e)
	{
		ViewModel.ToggleGroupCommand.Execute((sender as BindableObject)?.BindingContext);
	}

	private async void OnResendClicked(object sender, EventArgs e)
	{
		if (sender is not Button { BindingContext: EmployeeHeatStressResults result })
			return;

		await ViewModel.ResendEntry(result);
	}

	private async void OnAcknowledgeClicked(object sender, EventArgs e)
	{
		if (sender is not Button { BindingContext: EmployeeHeatStressResults result })
			return;

		var employee = await ViewModel.GetEmployeeForAcknowledgement(result);
		if (employee == null)
			return;

		var modal = _pageFactory.Get<HeatStressAcknowledgement, HeatStressAcknowledgementData>(new HeatStressAcknowledgementData
		{
			EmployeesRequiringAcknowledgement = [employee],
			AcknowledgementOverrideDate = result.Date
		});
		// Once stored, the acknowledgement shows in the results as not yet sent.
		modal.SetOnAcknowledgementCompleted(async () => await ViewModel.RefreshResultsAsync());
		await Navigation.PushModalAsync(modal);
	}
}
