/*
 * Runs the page for starting a job: it can pick a dispatch work order, queue work orders and start
 * a job. The constructor takes its view model from the factory and may preset a work order with
 * the "Maintenance" job type. On start, the job type is set and the job questions modal is shown
 * and awaited. Then, if any crew need a heat-stress acknowledgement, that modal starts the job
 * when it completes; otherwise the job starts at once. A successful start returns to the root
 * page.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using CommunityToolkit.Maui.Alerts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Factories.PageFactories;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Services;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Models;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.ViewModels;
using Cyrodor.Client.Views.Modals;
using Color = Microsoft.Maui.Graphics.Color;
using Rectangle = Microsoft.Maui.Graphics.Rect;

namespace Cyrodor.Client.Views;

public partial class JobStartTabPage
{
    /// <summary>
    /// Builds the question, heat-stress and filter pages that this page pushes.
    /// </summary>
    private readonly PageFactory _pageFactory;
    /// <summary>
    /// Null when BindingContext is not a JobStartViewModel, and the handlers use it without a null
    /// check.
    /// </summary>
    public JobStartViewModel ViewModel => BindingContext as JobStartViewModel;

    public JobStartTabPage(ViewModelFactory viewModelFactory, PageFactory pageFactory, JobStartPageOptions options)
    {
        InitializeComponent();
        _pageFactory = pageFactory;
        BindingContext = viewModelFactory.Get<JobStartViewModel>();

        if (options?.WorkOrderId != null)
        {
            ViewModel.WorkOrderId = options?.WorkOrderId;
            ViewModel.SelectedJobTypeString = "Maintenance";
        }

        // Not awaited, so the constructor returns and the page can appear before the view model
        // has loaded.
        InitAsync();
    }

    private async Task InitAsync()
    {
        await ViewModel.InitAsync();

        // A null employee gives a lifted comparison of null > 0, which is false, so the case falls
        // through to the alert like an id of 0 or below.
        if (ViewModel.LoggedInEmployee?.Id > 0)
        {
            return;
        }

        await DisplayAlert(TranslateHelper.Translate("LoginToProceed"), TranslateHelper.Translate("LoginStartJobWarning"), TranslateHelper.Translate("InfoMessageOkay"));
        // Leaves the page after the alert so a job cannot be started without a logged-in employee.
        await Navigation.PopToRootAsync();
    }

    private async void OnStartJobClicked(object sender, EventArgs e)
    {
        // Without a job type, a work order and selected crew the start fails at once, before any
        // answer or acknowledgement is stored.
        ViewModel.SetSelectedJobType(ViewModel.SelectedJobTypeString ?? "Unknown");
        if (!ViewModel.CanStartJob)
        {
            await StartJob();
            return;
        }

        // Without stored answers to its questions the job does not start.
        if (!await HandleJobStartQuestions())
        {
            await DisplayAlert(TranslateHelper.Translate("StartJobFailTitle"), TranslateHelper.Translate("StartJobFailMessage"), TranslateHelper.Translate("InfoMessageOkay"));
            return;
        }

        // Runs only once the question step has returned true.
        var employeesRequiringAcknowledgement = await ViewModel.GetEmployeesRequiringHeatAcknowledgement();
        if (employeesRequiringAcknowledgement.Any())
        {
            var modal = _pageFactory.Get<HeatStressAcknowledgement, HeatStressAcknowledgementData>(
                new HeatStressAcknowledgementData()
                {
                    EmployeesRequiringAcknowledgement = employeesRequiringAcknowledgement
                });
            // The job starts once the acknowledgements are stored.
            modal.SetOnAcknowledgementCompleted(async () => await StartJob());
            // Returning here means StartJob runs only through the modal callback, never twice.
            await Navigation.PushModalAsync(modal);
            return;
        }

        await StartJob();
    }

    private async Task StartJob()
    {
        // IsBusy is cleared only on failure, because on success the page is popped anyway.
        ViewModel.IsBusy = true;
        ViewModel.BusyMessage = "Attempting to submit job...";
        if (!await ViewModel.StartJob())
        {
            ViewModel.IsBusy = false;
            await DisplayAlert(TranslateHelper.Translate("StartJobFailTitle"), TranslateHelper.Translate("StartJobFailMessage"), TranslateHelper.Translate("InfoMessageOkay"));
            return;
        }

        await Navigation.PopToRootAsync();
    }

    private async Task<bool> HandleJobStartQuestions()
    {
        try
        {
            // With no questions, true is returned at once and the start goes on without a modal.
            if (ViewModel.JobStartQuestions.Any())
            {
                // Refreshes JobType from the selected string before it is copied into the modal
                // data.
                ViewModel.SetSelectedJobType(ViewModel.SelectedJobTypeString);
                var modal = _pageFactory.Get<JobQuestionModal, JobQuestionModalData>(
                    new JobQuestionModalData
                    {
                        QuestionType = QuestionType.JobStart,
                        JobStartData = new JobStartData()
                        {
                            JobStartQuestions = ViewModel.JobStartQuestions.ToList(),
                            CanStartJob = ViewModel.CanStartJob,
                            CrewMembers = ViewModel.CrewMembers,
                            JobStartAnswers = ViewModel.JobStartAnswers,
                            JobType = ViewModel.JobType,
                            SelectedJobTypeString = ViewModel.SelectedJobTypeString,
                            WorkOrderId = ViewModel.WorkOrderId,
                            CyrodorJobId = string.Empty,
                        },
                        JobStopData = null
                    });
                await Navigation.PushModalAsync(modal);
                // The modal's Completion result decides whether the caller goes on to
                // acknowledgement and start.
                return await modal.Completion;
            }

            return true;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            return false;
        }
    }
    private void OnWorkOrderTapped(object sender, EventArgs e)
    {
        var data = GetWorkOrderDataFromFrame<DispatchWorkOrderData>(sender);
        // Switches to the tab headed exactly "Manual Entry". If no tab matches, FirstOrDefault
        // gives null and that is assigned.
        tabView.SelectedItem = tabView.Items.FirstOrDefault(i => i.HeaderText.Equals("Manual Entry"));

        // Copies the tapped dispatch work order into the view model for manual entry.
        ViewModel.SetDispatchData(data);
    }

    private async void OpenFilterPage(object sender, EventArgs e)
    {
        await Navigation.PushAsync(_pageFactory.Get<DispatchFilterPage>());
    }

    private async void OnCancelClicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private static T GetWorkOrderDataFromFrame<T>(object sender)
    {
        // Throws InvalidCastException if the sender is not a Frame or its BindingContext is not a
        // T.
        return (T)((Frame)sender).BindingContext;
    }

    private async void OnAddToQueue(object sender, EventArgs e)
    {
        // Ignores any sender that is not an ImageButton bound to a DispatchWorkOrderData.
        if (sender is not ImageButton { BindingContext: DispatchWorkOrderData data })
            return;

        await ViewModel.AddToQueueAsync(data);
        // The toast, at text size 14, is shown only after the queue update has been awaited.
        await Toast.Make(TranslateHelper.Translate("AddedToQueue"), CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
    }

    private async void OnRemoveFromQueue(object sender, EventArgs e)
    {
        if (sender is not ImageButton { BindingContext: DispatchWorkOrderData data })
            return;

        await ViewModel.RemoveFromQueueAsync(data);
        // Mirrors OnAddToQueue, but removes the item instead.
        await Toast.Make(TranslateHelper.Translate("RemoveFromQueue"), CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
    }
}
