/*
 * Code-behind for the settings screen, whose button handlers mostly ask for confirmation through a
 * translated alert, hand the work to the SettingsViewModel in BindingContext, and report the
 * outcome with another alert. The constructor sets BindingContext from the view model factory
 * before starting the view model's initialization, so the handlers can dereference ViewModel. Crew
 * download and upload first require internet access. Logout and successful crew transfers reset
 * navigation to the root page, and every piece of alert text comes from a TranslateHelper key.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Views.Modals;
using Page = Microsoft.Maui.Controls.Page;

namespace Cyrodor.Client.Views;

public partial class SettingsPage
{
    private readonly PageFactory _pageFactory;
    /// <summary>
    /// Yields null whenever BindingContext holds anything other than a SettingsViewModel, which is
    /// why the handlers use the null-forgiving operator after the constructor has set it.
    /// </summary>
    public SettingsViewModel? ViewModel => BindingContext as SettingsViewModel;

    /// <summary>
    /// True only on Android API level 30 or later; on every other platform IsAndroidVersionAtLeast
    /// returns false.
    /// </summary>
    public bool ClearCacheEnabled => OperatingSystem.IsAndroidVersionAtLeast(30);

    public SettingsPage(
        PageFactory pageFactory,
        ViewModelFactory viewModelFactory)
    {
        InitializeComponent();

        _pageFactory = pageFactory;
        // Must be set before InitAsync runs, because InitAsync reaches the view model through the
        // ViewModel property.
        BindingContext = viewModelFactory.Get<SettingsViewModel>();
        
        // Called without await, so the constructor returns while the view model is still
        // initializing.
        InitAsync();
    }

    private async Task InitAsync()
    {
        await ViewModel!.InitAsync();
    }

    private async void SubmitJobsClicked(object? sender, EventArgs e)
    {
        // DisplayAlert returns true for the accept button ("Yes") and false for cancel, so
        // cancelling leaves jobs untouched.
        if (!await DisplayAlert(
                TranslateHelper.Translate("SubmitJobsTitle"),
                TranslateHelper.Translate("SubmitJobsMessage"),
                TranslateHelper.Translate("Yes"),
                TranslateHelper.Translate("InfoMessageCancel")))
        {
            return;
        }

        try
        {
            await ViewModel!.SubmitJobsAsync();
        }
        catch (Exception)
        {
            // The server could not be reached: nothing was marked submitted
            await DisplayAlert(
                TranslateHelper.Translate("SubmitJobsFailedTitle"),
                TranslateHelper.Translate("SubmitJobsFailedMessage"),
                TranslateHelper.Translate("InfoMessageOkay"));
            return;
        }

        await DisplayAlert(
            TranslateHelper.Translate("SubmitJobsSuccessTitle"),
            TranslateHelper.Translate("SubmitJobsSuccessMessage"),
            TranslateHelper.Translate("InfoMessageOkay"));
    }
    
    private async void LogoutClicked(object? sender, EventArgs e)
    {
        if (!await DisplayAlert(
                TranslateHelper.Translate("LogOutTitle"),
                TranslateHelper.Translate("LogOutMessage"),
                TranslateHelper.Translate("Yes"),
                TranslateHelper.Translate("InfoMessageCancel")))
        {
            return;
        }

        // The session is ended first; the stack is then cleared down to the root and the login
        // page is pushed on top of it.
        await ViewModel!.LogoutAsync();
        await Navigation.PopToRootAsync();
        await Navigation.PushAsync(_pageFactory.Get<LoginPage>());
    }

    private async void ClearCacheClicked(object? sender, EventArgs e)
    {
        try
        {
            if (!await DisplayAlert(
                    TranslateHelper.Translate("ClearCacheTitle"),
                    TranslateHelper.Translate("ClearCacheMessage"),
                    TranslateHelper.Translate("Yes"),
                    TranslateHelper.Translate("InfoMessageCancel")))
            {
                return;
            }

            // Logs out before the cache is cleared and the app quits. Any exception from the
            // confirmation, logout, clearing or quitting is only written to the console, and the
            // page stays open.
            await ViewModel!.LogoutAsync();
            ViewModel!.ClearCache();

            Application.Current?.Quit();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    private async void DisplayCrewClicked(object? sender, EventArgs e)
    {
        try
        {
            // Needs no confirmation; the view model is called straight from the click.
            await ViewModel!.UpdateIsDisplayingCrew();
        }
        catch (Exception)
        {
            // The server could not be reached, so the setting was not stored either
            await DisplayAlert(
                TranslateHelper.Translate("DisplayCrewFailedTitle"),
                TranslateHelper.Translate("DisplayCrewFailedMessage"),
                TranslateHelper.Translate("InfoMessageOkay"));
        }
    }

    private async void DownloadCrewClicked(object? sender, EventArgs e)
    {
        // Only NetworkAccess.Internet passes this check, so constrained or local-only access is
        // treated as no connection and nothing is asked or downloaded.
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            await DisplayAlert(
                TranslateHelper.Translate("NoConnection"),
                TranslateHelper.Translate("NoConnectionDownload"),
                TranslateHelper.Translate("InfoMessageOkay"));
            
            return;
        }

        if (!await DisplayAlert(
                TranslateHelper.Translate("DownloadCrewTitle"),
                TranslateHelper.Translate("DownloadCrewMessage"),
                TranslateHelper.Translate("Yes"),
                TranslateHelper.Translate("InfoMessageCancel")))
        {
            return;
        }

        // The view model reports failure as false rather than throwing; on failure the user stays
        // on this page.
        var success = await ViewModel!.DownloadCrew();

        if (!success)
        {
            await DisplayAlert(
                TranslateHelper.Translate("DownloadCrewFailedTitle"),
                TranslateHelper.Translate("DownloadCrewFailedMessage"),
                TranslateHelper.Translate("InfoMessageOkay"));
            
            return;
        }
        
        await DisplayAlert(
            TranslateHelper.Translate("DownloadCrewSuccessTitle"),
            TranslateHelper.Translate("DownloadCrewSuccessMessage"),
            TranslateHelper.Translate("InfoMessageOkay"));
        
        // Returns to the root page only after the success alert has been dismissed.
        await Navigation.PopToRootAsync();
    }

    private async void UploadCrewClicked(object? sender, EventArgs e)
    {
        // Uses the same connectivity rule as download: anything short of full Internet access
        // stops here before confirmation.
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            await DisplayAlert(
                TranslateHelper.Translate("NoConnection"),
                TranslateHelper.Translate("NoConnectionUpload"),
                TranslateHelper.Translate("InfoMessageOkay"));
            
            return;
        }

        if (!await DisplayAlert(
                TranslateHelper.Translate("UploadCrewTitle"),
                TranslateHelper.Translate("UploadCrewMessage"),
                TranslateHelper.Translate("Yes"),
                TranslateHelper.Translate("InfoMessageCancel")))
        {
            return;
        }

        // A false result leaves navigation unchanged so the user can retry from this page.
        var success = await ViewModel!.UploadCrew();

        if (!success)
        {
            await DisplayAlert(
                TranslateHelper.Translate("UploadCrewFailedTitle"),
                TranslateHelper.Translate("UploadCrewFailedMessage"),
                TranslateHelper.Translate("InfoMessageOkay"));
            
            return;
        }
        
        await DisplayAlert(
            TranslateHelper.Translate("UploadCrewSuccessTitle"),
            TranslateHelper.Translate("UploadCrewSuccessMessage"),
            TranslateHelper.Translate("InfoMessageOkay"));
        
        await Navigation.PopToRootAsync();
    }

    private async void ManageQueueClicked(object? sender, EventArgs e)
    {
        // Pushed onto the ordinary navigation stack with PushAsync, with a fresh instance taken
        // from the page factory each time.
        await Navigation.PushAsync(_pageFactory.Get<QueuedWorkOrdersModal>());
    }
}
