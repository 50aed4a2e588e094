/*
 * Main menu page for the MAUI client. Each time it appears, it loads the signed-in employee
 * through its view model and sends the user to the login page if none is found. It then starts the
 * job, version and push-notification work without waiting for it. Its click handlers each get a
 * page from the page factory and push it onto the navigation stack.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.ViewModels;

namespace Cyrodor.Client.Views
{
    public partial class MainPage : ContentPage
    {
        private readonly PageFactory _pageFactory;

        /// <summary>
        /// Null when BindingContext holds anything other than a MainPageViewModel; the later calls
        /// use the null-forgiving operator and would then throw.
        /// </summary>
        public MainPageViewModel? ViewModel => BindingContext as MainPageViewModel;

        public MainPage(PageFactory pageFactory, ViewModelFactory viewModelFactory)
        {
            InitializeComponent();
            _pageFactory = pageFactory;
            BindingContext = viewModelFactory.Get<MainPageViewModel>();
        }

        protected override async void OnAppearing()
        {
            // Awaited first so LoggedInEmployee is set before the check below; the tasks after it
            // are discarded, so they run concurrently and their exceptions are not observed here.
            await GetLoggedInUser();
            _ = GetRelevantJobIdsAsync();
            // The version check runs only for a signed-in employee, while storing the version and
            // setting push notifications run either way.
            if (ViewModel!.LoggedInEmployee != null)
                _ = VerifyVersion();
            _ = StoreLatestVersion();
            _ = SetPushNotificationsAsync();

            base.OnAppearing();
        }

        private async Task GetLoggedInUser()
        {
            await ViewModel!.GetLoggedInUserAsync();
            
            // A null employee after loading pushes the login page on top of this one.
            if (ViewModel!.LoggedInEmployee == null)
                await Navigation.PushAsync(_pageFactory.Get<LoginPage>());
        }

        private async Task VerifyVersion()
        {
            var versionOk = await ViewModel!.VerifyVersion();

            if (versionOk)
                return;

            // Reached only when the view model reports that the version is not OK.
            await Navigation.PushAsync(_pageFactory.Get<VersionMismatchPage>());
        }

        private async Task StoreLatestVersion()
        {
            await ViewModel!.StoreLatestVersion();
        }

        private async Task GetRelevantJobIdsAsync()
        {
            await ViewModel!.GetRelevantJobIds();
        }

        private async Task SetPushNotificationsAsync()
        {
            await ViewModel!.SetPushNotifications();
        }

        /// <summary>
        /// Async void as an event handler, like the handlers below it.
        /// </summary>
        private async void OnStartJobClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(_pageFactory.Get<JobStartTabPage>());
        }

        private async void OnManageJobsClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(_pageFactory.Get<ManageJobPage>());
        }

        private async void OnViewTimeReportClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(_pageFactory.Get<TimeReportPage>());
        }

        private async void OnManageCrewClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(_pageFactory.Get<ManageCrewPage>());
        }

        private async void OnManageHeatStressClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(_pageFactory.Get<ManageHeatStressPage>());
        }

        private async void OnSettingsClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(_pageFactory.Get<SettingsPage>());
        }
    }
}
