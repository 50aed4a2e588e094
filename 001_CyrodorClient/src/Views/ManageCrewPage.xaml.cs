/*
 * Shows the crew list and lets the user add members, remove one through a confirmation modal, or
 * finish and leave. The view model comes from a factory and serves as the page's binding context.
 * It refreshes the crew each time the page appears and uploads it on Done when internet access is
 * available.
 */
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Views;

public partial class ManageCrewPage : ContentPage
{
    public ManageCrewViewModel ViewModel => BindingContext as ManageCrewViewModel;

    private readonly PageFactory _pageFactory;

    public ManageCrewPage(PageFactory pageFactory, ViewModelFactory viewModelFactory)
    {
        InitializeComponent();

        _pageFactory = pageFactory;
        
        // The ViewModel property reads this binding context back, so it stays null if the context
        // is replaced with another type.
        BindingContext = viewModelFactory.Get<ManageCrewViewModel>();
    }

    private async void OnAddCrewClicked(object? sender, EventArgs e)
    {
        await Navigation.PushAsync(_pageFactory.Get<AddCrewMemberPage>());
    }

    private async void OnDoneClicked(object? sender, EventArgs e)
    {
        // Without internet the page closes and no upload is attempted.
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            if (!await ViewModel.UploadCrew())
            {
                // The alert is awaited, so the page pops only after the user dismisses it.
                await DisplayAlert(TranslateHelper.Translate("UploadCrewFailedTitle"), TranslateHelper.Translate("UploadCrewFailedMessage"), TranslateHelper.Translate("InfoMessageOkay"));
            }

            await Navigation.PopAsync();
        }
        else
        {
            await Navigation.PopAsync();
        }
    }

    private async void OnRemoveCrewClicked(object? sender, EventArgs e)
    {
        ClientEmployee employee = GetObjectFromImageButtonContext<ClientEmployee>(sender);

        // The logged-in check runs first, so at most one blocking alert is shown and the modal
        // never opens.
        if (employee.IsLoggedIn)
        {
            await DisplayAlert(TranslateHelper.Translate("EmployeeLoggedInTitle"), TranslateHelper.Translate("EmployeeLoggedInMessage"), TranslateHelper.Translate("InfoMessageCancel"));

            return;
        }
        else if (employee.JobState == EmployeeState.OnJob)
        {
            await DisplayAlert(TranslateHelper.Translate("EmployeeOnJobTitle"), TranslateHelper.Translate("EmployeeOnJobMessage"), TranslateHelper.Translate("InfoMessageCancel"));
            return;
        }

        await Navigation.PushModalAsync(_pageFactory.Get<RemoveLocalEmployeeModal, RemoveLocalEmployeeModalOptions>(new RemoveLocalEmployeeModalOptions(employee)));
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (ViewModel != null)
            await ViewModel.RefreshCrewAsync();
    }

    private static T GetObjectFromImageButtonContext<T>(object? sender)
    {
        // The sender must be an ImageButton whose BindingContext is a T, or the cast throws.
        return (T)((ImageButton)sender).BindingContext;
    }
}
