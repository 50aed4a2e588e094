/*
 * Runs a modal questionnaire one question at a time. A radio button choice becomes the current
 * answer. Next records it, handles follow-ups, then either advances or submits and closes the
 * page. Previous undoes the last step, and callers await Completion for the outcome.
 */
using Cyrodor.Client.Converters;
using Cyrodor.Client.Services;
using Cyrodor.Client.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Cyrodor.Client.Factories.ViewModelFactories;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Domain.Models;


namespace Cyrodor.Client.Views.Modals;

using System;
using System.Threading.Tasks;

public partial class JobQuestionModal : ContentPage
{
    private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

    /// <summary>
    /// Completes only after the final question is submitted, with true when the answers were
    /// stored.
    /// </summary>
    public Task<bool> Completion => _tcs.Task;

    public JobQuestionModalViewModel? ViewModel => BindingContext as JobQuestionModalViewModel;

    public JobQuestionModal(ViewModelFactory viewModelFactory, JobQuestionModalData options)
    {
        InitializeComponent();
        // The ViewModel property casts BindingContext, so this must be set before it is used
        // below.
        BindingContext = viewModelFactory.Get<JobQuestionModalViewModel>();
        ViewModel.QuestionData = options;
    }

    private void OnPreviousClicked(object sender, EventArgs e)
    {
        // Reverses Next: drops the newest answer and the previous question's follow-ups, then
        // steps back.
        ViewModel.JobAnswers.RemoveAt(ViewModel.JobAnswers.Count - 1);
        ViewModel.RemoveFollowupQuestions(ViewModel.CurrentQuestionIndex - 1);
        ViewModel.CurrentQuestionIndex--;
    }

    private async void OnNextClicked(object sender, EventArgs e)
    {
        var answer = new CyrodorJobAnswer()
        {
            CyrodorJobId = string.Empty,
            EmployeeId = 0,
            AnswerDateTime = DateTime.Now,
            QuestionId = ViewModel.CurrentQuestion.MmsQuestionId,
            Answer = ViewModel.CurrentAnswer
        };

        ViewModel.JobAnswers.Add(answer);
        ViewModel.HandleFollowupQuestion(answer);

        // Checked only after the follow-up handling has run for this answer.
        if (ViewModel.IsLastQuestion)
        {
            var stored = await ViewModel.SubmitAnswers();

            // The page is popped only if a modal is still on the stack.
            if (Navigation.ModalStack.Count > 0)
                await Navigation.PopModalAsync();

            // Signal completion: false when the answers could not be stored
            _tcs.TrySetResult(stored);

            return;
        }
        ViewModel.CurrentQuestionIndex++;

    }

    private void RadioButton_OnCheckedChanged(object? sender, CheckedChangedEventArgs e)
    {
        var radioButton = sender as RadioButton;
        // The chosen button's content text becomes the answer; a non-RadioButton sender gives
        // null.
        ViewModel.CurrentAnswer = radioButton?.Content.ToString();
    }

}
