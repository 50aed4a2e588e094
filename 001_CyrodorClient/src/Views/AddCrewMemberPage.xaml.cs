/*
 * Lets the user add a crew member by employee id. The click handler checks network access and the
 * entered id first, then asks the view model whether that employee is already in the crew. Only
 * then does it add the member and leave the page. Each failure shows a translated alert and keeps
 * the user on the page.
 */
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Views;

public partial class AddCrewMemberPage : ContentPage
{
    /// <summary>
    /// This returns null if BindingContext is ever set to a different type.
    /// </summary>
    public AddCrewMemberViewModel ViewModel => BindingContext as AddCrewMemberViewModel;

    public AddCrewMemberPage(ViewModelFactory viewModelFactory)
	{
		InitializeComponent();
        BindingContext = viewModelFactory.Get<AddCrewMemberViewModel>();
    }

    private async void OnAddCrewClicked(object sender, EventArgs e)
    {

        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            await DisplayAlert(TranslateHelper.Translate("NoConnection"), TranslateHelper.Translate("NoConnectionAddCrew"), TranslateHelper.Translate("InfoMessageOkay"));
        }
        else if (ViewModel.EmployeeId is not > 0)
        {
            // This branch is reached when EmployeeId is null, zero or negative, since "is not > 0"
            // matches all three.
            await DisplayAlert(TranslateHelper.Translate("InvalidEmployeeTitle"), TranslateHelper.Translate("InvalidEmployeeMessage"), TranslateHelper.Translate("InfoMessageOkay"));
        }
        else
        {
            // Every path below clears IsBusy again, either before its alert or after navigating
            // away.
            ViewModel.IsBusy = true;

            if (await ViewModel.EmployeeAlreadyAdded((int)ViewModel.EmployeeId!))
            {
                ViewModel.IsBusy = false;
                await DisplayAlert(TranslateHelper.Translate("CrewMemberExistsTitle"), TranslateHelper.Translate("CrewMemberExistsMessage"), TranslateHelper.Translate("InfoMessageOkay"));
            }
            else
            {
                // A null result from AddCrewMember is treated as an unknown employee, and the user
                // stays on the page.
                if (ViewModel.EmployeeId != null &&  (await ViewModel.AddCrewMember((int)ViewModel.EmployeeId) == null))
                {
                    ViewModel.IsBusy = false;
                    await DisplayAlert(TranslateHelper.Translate("InvalidEmployeeTitle"), TranslateHelper.Translate("InvalidEmployeeMissing"), TranslateHelper.Translate("InfoMessageOkay"));
                }
                else
                {
                    await Navigation.PopAsync();
                    ViewModel.IsBusy = false;
                }
            }
        }
    }

    private async void OnCancelClicked(object sender, EventArgs e)
    {
        // Leaves the page without saving anything.
        await Navigation.PopAsync();
    }
}
