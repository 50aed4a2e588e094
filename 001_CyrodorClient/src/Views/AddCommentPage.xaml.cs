using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Views;

public partial class AddCommentPage : ContentPage
{
	public AddCommentViewModel ViewModel => BindingContext as AddCommentViewModel;

	public AddCommentPage(ViewModelFactory viewModelFactory, AddCommentPageOptions options)
	{
		InitializeComponent();
		BindingContext = viewModelFactory.Get<AddCommentViewModel>();
		ViewModel.WorkOrderId = options.WorkOrderId;
		_ = InitAsync();
	}

	private async Task InitAsync()
	{
		await ViewModel.InitAsync();
	}

	private async void OnSaveClicked(object sender, EventArgs e)
	{
		await ViewModel.SaveComment();
		await Navigation.PopAsync();
	}

	private async void OnCancelClicked(object sender, EventArgs e)
	{
		await Navigation.PopAsync();
	}
}
