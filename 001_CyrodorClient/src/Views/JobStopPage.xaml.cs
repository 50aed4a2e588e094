/*
 * Lets the user end the job on one work order and reach related pages for comments, material and
 * start-time changes. The constructor takes a view model from the factory, sets its WorkOrderId
 * and calls Init. Ending a job runs in order: material check, internet check, job stop questions
 * in a modal, then StopJob. After success the user sees the queued work orders if there are any,
 * or goes back to the root page. IsBusy is true only around the stop and queue calls.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Networking;
using Cyrodor.Client.Converters;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Views.Modals;

namespace Cyrodor.Client.Views;

public partial class JobStopPage : ContentPage
{
    /// <summary>
    /// Builds every page pushed from here, each given the current WorkOrderId.
    /// </summary>
    private readonly PageFactory _pageFactory;

    public JobStopPage(PageFactory pageFactory, ViewModelFactory viewModelFactory, JobStopPageOptions options)
    {
        InitializeComponent();

        _pageFactory = pageFactory;
        BindingContext = viewModelFactory.Get<JobStopViewModel>();

        // The id is assigned before Init so it is already in place when Init runs.
        ViewModel.WorkOrderId = options.WorkOrderId;
        ViewModel.Init();
    }
    
    /// <summary>
    /// Null if the binding context is not a JobStopViewModel; the handlers rely on the
    /// constructor's assignment, using ! or ?. on it.
    /// </summary>
    public JobStopViewModel? ViewModel => BindingContext as JobStopViewModel;
    
    private async void OnAddCommentClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(_pageFactory.Get<AddCommentPage, AddCommentPageOptions>(new AddCommentPageOptions(ViewModel!.WorkOrderId)));
    }
    
    private async void OnEditMaterialClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(_pageFactory.Get<MaterialPage, MaterialPageOptions>(new MaterialPageOptions(ViewModel!.WorkOrderId)));
    }
    
    private async void OnAdjustStartTimesClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(_pageFactory.Get<StartTimeAdjustmentModal, StartTimeAdjustmentPageOptions>(new StartTimeAdjustmentPageOptions(ViewModel!.WorkOrderId)));
    }
    
    private async void OnEndJobClicked(object sender, EventArgs e)
    {
        // EntryNeedsMaterial is read only after CheckMaterial has finished; when it is true the
        // flow ends here with an alert.
        await ViewModel?.CheckMaterial()!;
        if (ViewModel.EntryNeedsMaterial)
        {
            await DisplayAlert(TranslateHelper.Translate("NoMaterialTitle"), TranslateHelper.Translate("NoMaterialMessage"),
                TranslateHelper.Translate("InfoMessageOkay"));
            return;
        }
        
        // Each failed check shows an alert and returns before IsBusy is set, so no early exit
        // leaves the page busy.
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            await DisplayAlert(TranslateHelper.Translate("NoConnection"), TranslateHelper.Translate("NoConnectionJobSubmit"),
                TranslateHelper.Translate("InfoMessageOkay"));
            return;
        }
        
        // Without stored answers to its questions the job is not ended.
        if (!await HandleJobStopQuestions())
        {
            await DisplayAlert(TranslateHelper.Translate("ProcessingErrorTitle"),
                TranslateHelper.Translate("ProcessingErrorMessage"),
                TranslateHelper.Translate("InfoMessageOkay"));
            return;
        }
        
        // IsBusy stays true through StopJob and GetQueuedWorkOrders; the failure branch clears it
        // before returning.
        ViewModel.IsBusy = true;

        var jobStopped = await ViewModel.StopJob();
        if (!jobStopped)
        {
            await DisplayAlert(TranslateHelper.Translate("ProcessingErrorTitle"),
                TranslateHelper.Translate("ProcessingErrorMessage"),
                TranslateHelper.Translate("InfoMessageOkay"));
            
            ViewModel.IsBusy = false;
            return;
        }

        var queuedWorkOrders = await ViewModel.GetQueuedWorkOrders();

        ViewModel.IsBusy = false;
        
        // If work orders are queued, the queue modal opens and a success toast follows; otherwise
        // navigation returns to the root page.
        if (queuedWorkOrders.Any())
        {
            await Navigation.PushAsync(_pageFactory.Get<QueuedWorkOrdersModal>());
            await Toast.Make(TranslateHelper.Translate("JobStopSuccess")).Show();
        }
        else
        {
            await Navigation.PopToRootAsync();
        }
    }
    
    private async void OnCancelClicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    /// <summary>
    /// Returns true at once when there are no questions. Any exception is written to the console
    /// and counts as false, which the caller reports as a processing error.
    /// </summary>
    private async Task<bool> HandleJobStopQuestions()
    {
        try
        {
            if (!ViewModel!.JobStopQuestions.Any()) return true;

            // The view model's questions, answers, crew and ids go into JobStopData; JobStartData
            // stays null for a stop question set, and CyrodorJobId is empty.
            var modal = _pageFactory.Get<JobQuestionModal, JobQuestionModalData>(new JobQuestionModalData()
            {
                QuestionType = QuestionType.JobStop,
                JobStartData = null,
                JobStopData = new JobStopData()
                { 
                    JobStopQuestions = ViewModel.JobStopQuestions,
                    IsComplete = ViewModel.IsComplete,
                    CrewMembers = ViewModel.CrewMembers,
                    JobStopAnswers = ViewModel.JobStopAnswers,
                    InitialWorkOrderId = ViewModel.InitialWorkOrderId,
                    WorkOrderId = ViewModel.WorkOrderId,
                    CyrodorJobId = String.Empty
                },
            });
            await Navigation.PushModalAsync(modal);
            // Awaiting Completion holds the end-job flow until the pushed modal reports its
            // result.
            return await modal.Completion;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            return false;
        }
    }
}
