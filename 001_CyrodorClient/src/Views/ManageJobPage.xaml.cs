/*
 * Shows the job management screen and turns taps on each job row's image buttons into navigation.
 * The constructor takes its view model from the view model factory. Each handler reads the tapped
 * row's AggregatedJobData from the button's binding context, then asks the page factory for a page
 * or modal built with options keyed by that job's WorkOrderId. Stop, add comment and material open
 * as pushed pages, while pause, resume and crew changes open as modals. Removing crew first asks
 * the view model for the job's crew and stops early when only one member is listed.
 */
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Views.Modals;
using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Views;

public partial class ManageJobPage : ContentPage
{
    /// <summary>
    /// Kept from the constructor so the handlers can build target pages with per-job options.
    /// </summary>
    private readonly PageFactory _pageFactory;

    /// <summary>
    /// Null whenever BindingContext is not a ManageJobViewModel; OnAppearing and the handlers rely
    /// on the constructor having set it.
    /// </summary>
    public ManageJobViewModel ViewModel => BindingContext as ManageJobViewModel;

    public ManageJobPage(PageFactory pageFactory, ViewModelFactory viewModelFactory)
    {
        InitializeComponent();
        _pageFactory = pageFactory;
        BindingContext = viewModelFactory.Get<ManageJobViewModel>();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The refresh task is not awaited, so the page appears while jobs may still be loading.
        ViewModel.RefreshJobsAsync();
    }

    private async void OnStopClicked(object sender, EventArgs e)
    {
        var job = GetObjectFromImageButtonContext<AggregatedJobData>(sender);
        await Navigation.PushAsync(_pageFactory.Get<JobStopPage, JobStopPageOptions>(new JobStopPageOptions(job.WorkOrderId)));
    }

    private async void OnPauseClicked(object sender, EventArgs e)
    {
        var job = GetObjectFromImageButtonContext<AggregatedJobData>(sender);
        await Navigation.PushModalAsync(_pageFactory.Get<UpdateJobStatusConfirmModal, UpdateJobStatusConfirmModalOptions>(new UpdateJobStatusConfirmModalOptions(job.WorkOrderId, Data.Enums.JobStatusAction.Pause)));
    }

    private async void OnResumeClicked(object sender, EventArgs e)
    {
        // IsBusy is true only while the push call runs and is reset as soon as that call returns.
        ViewModel.IsBusy = true;
        var job = GetObjectFromImageButtonContext<AggregatedJobData>(sender);
        await Navigation.PushModalAsync(_pageFactory.Get<UpdateJobStatusConfirmModal, UpdateJobStatusConfirmModalOptions>(new UpdateJobStatusConfirmModalOptions(job.WorkOrderId, Data.Enums.JobStatusAction.Resume)));
        ViewModel.IsBusy = false;
    }

    private async void OnAddCommentClicked(object sender, EventArgs e)
    {
        var job = GetObjectFromImageButtonContext<AggregatedJobData>(sender);
        await Navigation.PushAsync(_pageFactory.Get<AddCommentPage, AddCommentPageOptions>(new AddCommentPageOptions(job.WorkOrderId)));
    }

    private async void OnEditMaterialClicked(object sender, EventArgs e)
    {
        var job = GetObjectFromImageButtonContext<AggregatedJobData>(sender);
        await Navigation.PushAsync(_pageFactory.Get<MaterialPage, MaterialPageOptions>(new MaterialPageOptions(job.WorkOrderId)));
    }
    private async void OnAddCrewClicked(object sender, EventArgs e)
    {
        var job = GetObjectFromImageButtonContext<AggregatedJobData>(sender);
        await Navigation.PushModalAsync(_pageFactory.Get<AddCrewModal, AddCrewModalOptions>(new AddCrewModalOptions(job.WorkOrderId)));
    }

    private async void OnRemoveCrewClicked(object sender, EventArgs e)
    {
        var job = GetObjectFromImageButtonContext<AggregatedJobData>(sender);
        var crewList = await ViewModel.GetCrewForJob(job.WorkOrderId);

        // A count of 1 shows an alert and returns; a count of 2 or more, and also 0, opens the
        // removal modal.
        if (crewList.Count == 1)
        {
            await DisplayAlert(TranslateHelper.Translate("OneCrewMemberTitle"), TranslateHelper.Translate("OneCrewMemberMessage"), TranslateHelper.Translate("InfoMessageOkay"));
            return;
        }

        await Navigation.PushModalAsync(_pageFactory.Get<RemoveCrewModal, RemoveCrewModalOptions>(new RemoveCrewModalOptions(job.WorkOrderId)));
    }

    /// <summary>
    /// Each ImageButton in a job row carries that job as its BindingContext; a sender that is not
    /// an ImageButton, or a context that is not a T, throws InvalidCastException.
    /// </summary>
    private static T GetObjectFromImageButtonContext<T>(object sender)
    {
        return (T)((ImageButton)sender).BindingContext;
    }
}
