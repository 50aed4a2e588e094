/*
 * Lets the user add crew to a work order and then closes the modal. On Done, the view model is
 * asked which employees still need a heat-stress acknowledgement. If any do, an acknowledgement
 * modal is pushed, and its completion callback adds the crew. Otherwise the crew are added at
 * once.
 */
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;
using System.Linq;

namespace Cyrodor.Client.Views.Modals;

public partial class AddCrewModal : ContentPage
{
	private readonly PageFactory _pageFactory;
	/// <summary>
	/// Yields null if the binding context is any other type.
	/// </summary>
	public AddCrewModalViewModel ViewModel => BindingContext as AddCrewModalViewModel;

	public AddCrewModal(ViewModelFactory viewModelFactory, PageFactory pageFactory, AddCrewModalOptions options)
	{
		InitializeComponent();
		_pageFactory = pageFactory;
		BindingContext = viewModelFactory.Get<AddCrewModalViewModel>();
		// Must follow the BindingContext assignment, since ViewModel reads it.
		ViewModel.WorkOrderId = options.WorkOrderId;
	}

	private async void OnDoneClicked(object sender, EventArgs e)
	{
		ViewModel.IsBusy = true;
		var employeesRequiringAcknowledgement = await ViewModel.GetEmployeesRequiringHeatAcknowledgement();
		if (employeesRequiringAcknowledgement.Any())
		{
			var modal = _pageFactory.Get<HeatStressAcknowledgement, HeatStressAcknowledgementData>(new HeatStressAcknowledgementData
			{
				EmployeesRequiringAcknowledgement = employeesRequiringAcknowledgement
			});
			// The crew join the job once the acknowledgements are stored.
			modal.SetOnAcknowledgementCompleted(async () => await AddCrewMembers());
			await Navigation.PushModalAsync(modal);

			// Adding is deferred to the callback, so busy is cleared now rather than after it.
			ViewModel.IsBusy = false;
			return;
		}

		await AddCrewMembers();
	}

	private async Task AddCrewMembers()
	{
		await ViewModel.AddCrewMembers();
		ViewModel.IsBusy = false;

		await Navigation.PopModalAsync();
	}
	private async void OnCancelClicked(object sender, EventArgs e)
	{
		await Navigation.PopModalAsync();
	}
}
