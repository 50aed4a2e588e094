/*
 * Modal page for the queue of work orders: it takes its view model from the factory and starts
 * loading it, a row's button removes that order and shows a toast, tapping a row's frame opens the
 * job start page for it, and Done returns to the navigation root.
 */
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Domain.Dtos;
using Microsoft.Maui.Controls.Internals;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Factories.PageFactories;

namespace Cyrodor.Client.Views.Modals;

public partial class QueuedWorkOrdersModal : ContentPage
{
	private readonly PageFactory _pageFactory;
	/// <summary>
	/// Null if BindingContext is ever set to another type.
	/// </summary>
	public QueuedWorkOrdersViewModel ViewModel => BindingContext as QueuedWorkOrdersViewModel;
	public QueuedWorkOrdersModal(PageFactory pageFactory, ViewModelFactory viewModelFactory)
	{
		InitializeComponent();
		_pageFactory = pageFactory;
		BindingContext = viewModelFactory.Get<QueuedWorkOrdersViewModel>();
		// Not awaited, so the constructor returns before the view model has finished loading.
		InitAsync();
    }

    private async Task InitAsync()
    {
        await ViewModel.InitAsync();
    }

    private async void OnRemoveFromQueue(object sender, EventArgs e)
	{
		if(sender is not ImageButton imageButton) return;
		// Returns silently unless the button belongs to a work order row.
		if (imageButton.BindingContext is not DispatchWorkOrderData workOrder) return;
		await ViewModel.RemoveFromQueueAsync(workOrder);
		await CommunityToolkit.Maui.Alerts.Toast.Make("Removed From Queue").Show();
	}
	private async void OnWorkOrderTapped(object sender, TappedEventArgs e)
    {
        var workOrder = GetWorkOrderDataFromFrame<DispatchWorkOrderData>(sender);
        await Navigation.PushAsync(_pageFactory.Get<JobStartTabPage, JobStartPageOptions>(new JobStartPageOptions(workOrder.WorkOrderId)));
	}
    private static T GetWorkOrderDataFromFrame<T>(object sender)
    {
        // Throws InvalidCastException if the sender is not a Frame or its binding context is not
        // T.
        return (T)((Frame)sender).BindingContext;
    }
    private void OnClearQueueClicked(object sender, EventArgs e)
	{
		ViewModel.ClearQueue();
	}
	private async void OnDoneClicked(object sender, EventArgs e)
	{
		await Navigation.PopToRootAsync();
    }
}
