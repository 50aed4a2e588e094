/*
 * Code-behind for a login page whose view model comes from a factory. Its login handler runs
 * checks in a fixed order: employee id present, phone permission granted, internet access. Only
 * then does it ask the view model to log in, and afterwards it checks the returned employee and
 * the location settings. The first failing check shows a translated alert and ends the handler,
 * and passing every check pops back to the root page.
 */
using CommunityToolkit.Maui.Core;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Domain.Enums;

namespace Cyrodor.Client.Views;

public partial class LoginPage
{
	/// <summary>
	/// A cast with as, so this is null when BindingContext holds any other type.
	/// </summary>
	public LoginViewModel ViewModel => BindingContext as LoginViewModel;

	public LoginPage(ViewModelFactory viewModelFactory)
	{
		InitializeComponent();

		BindingContext = viewModelFactory.Get<LoginViewModel>();
	}

	private async void OnLoginClicked(object sender, EventArgs eventArgs)
	{
		if (ViewModel.EmployeeId == null)
		{
			await DisplayAlert(TranslateHelper.Translate("InvalidIdTitle"), TranslateHelper.Translate("InvalidIdMessage"), TranslateHelper.Translate("InfoMessageOkay"));

			return;
		}

		var phonePermission = await Permissions.CheckStatusAsync<Permissions.Phone>();

		if (phonePermission != PermissionStatus.Granted)
		{
			await DisplayAlert(TranslateHelper.Translate("RequiredPermissionTitle"), TranslateHelper.Translate("RequiredPermissionMessage"), TranslateHelper.Translate("InfoMessageOkay"));

			return;
		}

		var locationPermissionInUse = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
		var locationPermissionAlways = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();

		// Either the in-use or the always grant counts, and the result is only recorded on the
		// view model, so a denied location permission does not stop login here.
		ViewModel.IsAllowingLocationPermission = locationPermissionInUse == PermissionStatus.Granted || locationPermissionAlways == PermissionStatus.Granted;

		if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
		{
			await DisplayAlert(TranslateHelper.Translate("NoConnection"), TranslateHelper.Translate("NoConnectionLogin"), TranslateHelper.Translate("InfoMessageOkay"));

			return;
		}

		// IsBusy stays true on the success path; only the branches below that return reset it
		// first.
		ViewModel.IsBusy = true;
		var employee = await ViewModel.Login();

		if (employee == null)
		{
			ViewModel.IsBusy = false;
			await DisplayAlert(TranslateHelper.Translate("NoEmployeeFoundTitle"), TranslateHelper.Translate("NoEmployeeFoundMessage"), TranslateHelper.Translate("InfoMessageOkay"));
			return;
		}

		if (employee.VerificationState == EmployeeVerificationState.Mismatch)
		{
			ViewModel.IsBusy = false;
			await DisplayAlert(TranslateHelper.Translate("PtnMismatchTitle"), TranslateHelper.Translate("PtnMismatchMessage"), TranslateHelper.Translate("InfoMessageOkay"));
			return;
		}

		// A missing config counts as tracking not required, so the user is warned and login still
		// continues.
		if (!ViewModel.HasEnabledLocationServices && !(ViewModel.GeneralConfig?.RequireLocationTracking ?? false))
		{
			await DisplayAlert(TranslateHelper.Translate("LocationDisabledTitle"), TranslateHelper.Translate("LocationDisabledMessage"), TranslateHelper.Translate("InfoMessageOkay"));
		}

		// Comparing to true makes a null config fail this test, so only an explicit requirement
		// blocks login.
		if (!ViewModel.HasEnabledLocationServices && (ViewModel.GeneralConfig?.RequireLocationTracking == true))
		{
			ViewModel.IsBusy = false;
			await DisplayAlert(TranslateHelper.Translate("LocationDisabledTitle"), TranslateHelper.Translate("LocationDisabledMessage"), TranslateHelper.Translate("InfoMessageOkay"));
			return;
		}

		await Navigation.PopToRootAsync();
	}
}
