/*
 * A view model steps a modal through a list of job start or job stop questions, one at a time, and
 * collects the answers. QuestionData picks the live list through its QuestionType, and
 * CurrentQuestionIndex points into that list. Every derived property reads CurrentQuestion, so
 * both setters re-announce the whole set. Answering can insert a follow-up right after the
 * answered question in that same list, and RemoveFollowupQuestions drops the inserted ones after a
 * given index. SubmitAnswers stamps the collected JobAnswers with the job's id and the logged-in
 * employee, saves them locally, then sends them to the server.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;
using JobEntry = Cyrodor.Domain.Models.JobEntry;

using Microsoft.EntityFrameworkCore;

namespace Cyrodor.Client.ViewModels;

public class JobQuestionModalViewModel : INotifyPropertyChanged
{
    private readonly ApiJobSubmissionService _apiJobSubmissionService;
    private readonly ApiLocationBasedConfigService _apiLocationBasedConfigService;
    private readonly IDbContextFactory<CyrodorReadContext> _readContext;
    private readonly IDbContextFactory<CyrodorWriteContext> _writeContext;
    private JobQuestionModalData data;
    /// <summary>
    /// Index into the live question list. Nothing clamps it, so a value outside the list makes
    /// CurrentQuestion throw ArgumentOutOfRangeException from the list indexer.
    /// </summary>
    private int currentQuestionIndex;
    private string currentAnswer;
    private TimeSpan _selectedTime;


    public event PropertyChangedEventHandler PropertyChanged;

    public JobQuestionModalData QuestionData
    {
        get => data;
        set
        {
            if (data == value) return;
            data = value;

            // Each property derived from the question list is re-announced, because the question
            // type decides which list all of them read. The index is not reset here, so the old
            // index carries over to the new data.
            OnPropertyChanged(nameof(IsStartQuestion));
            OnPropertyChanged(nameof(CurrentQuestion));
            OnPropertyChanged(nameof(CurrentQuestionTitle));
            OnPropertyChanged(nameof(CurrentQuestionIsBool));
            OnPropertyChanged(nameof(CurrentQuestionIsString));
            OnPropertyChanged(nameof(CurrentQuestionIsNumber));
            OnPropertyChanged(nameof(CurrentQuestionIsDropdown));
            OnPropertyChanged(nameof(CurrentQuestionIsTimePicker));
            OnPropertyChanged(nameof(CurrentDropdownResponses));
            OnPropertyChanged(nameof(IsLastQuestion));
            OnPropertyChanged(nameof(NextButtonText));
            OnPropertyChanged(nameof(QuestionData));
        }
    }

    /// <summary>
    /// Only JobStart selects the start list; any other type, and a null QuestionData, fall to the
    /// stop side.
    /// </summary>
    public bool IsStartQuestion => QuestionData?.QuestionType == QuestionType.JobStart;

    public int CurrentQuestionIndex
    {
        get => currentQuestionIndex;
        set
        {
            if (currentQuestionIndex == value) return;
            currentQuestionIndex = value;

            OnPropertyChanged(nameof(CurrentQuestion));
            OnPropertyChanged(nameof(CurrentQuestionTitle));
            OnPropertyChanged(nameof(CurrentQuestionIsBool));
            OnPropertyChanged(nameof(CurrentQuestionIsString));
            OnPropertyChanged(nameof(CurrentQuestionIsNumber));
            OnPropertyChanged(nameof(CurrentQuestionIsDropdown));
            OnPropertyChanged(nameof(CurrentQuestionIsTimePicker));
            OnPropertyChanged(nameof(CurrentDropdownResponses));
            OnPropertyChanged(nameof(IsLastQuestion));
            OnPropertyChanged(nameof(NextButtonText));
            // Only the index decides whether Previous is enabled, so this notice is raised here
            // and not in the QuestionData setter.
            OnPropertyChanged(nameof(IsPreviousButtonEnabled));
            OnPropertyChanged(nameof(CurrentQuestionIndex));
        }
    }
    
    /// <summary>
    /// Null data on either path gives null. Otherwise the list indexer is used directly, so with
    /// three start questions, index 2 gives the third and index 3 throws.
    /// </summary>
    public CyrodorJobQuestion? CurrentQuestion => IsStartQuestion 
        ? QuestionData?.JobStartData?.JobStartQuestions[CurrentQuestionIndex] 
        : QuestionData?.JobStopData?.JobStopQuestions[CurrentQuestionIndex];

    public string? CurrentQuestionTitle => CurrentQuestion?.Question;


    /// <summary>
    /// These comparisons are ordinal and case-sensitive, so "boolean" makes all five flags false
    /// here, while ProcessFollowupQuestions compares "Boolean" ignoring case.
    /// </summary>
    public bool CurrentQuestionIsBool => CurrentQuestion?.AnswerValueType == "Boolean";
    public bool CurrentQuestionIsString => CurrentQuestion?.AnswerValueType == "String";

    public bool CurrentQuestionIsNumber => CurrentQuestion?.AnswerValueType == "Number";

    public bool CurrentQuestionIsDropdown => CurrentQuestion?.AnswerValueType == "Dropdown";
    public bool CurrentQuestionIsTimePicker => CurrentQuestion?.AnswerValueType == "Time";


    /// <summary>
    /// Options are split on each comma and trimmed, so "A, B,C" gives three options.
    /// </summary>
    public List<string>? CurrentDropdownResponses => CurrentQuestion?.DropdownAnswerOptions.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();
    
    public bool IsPreviousButtonEnabled => CurrentQuestionIndex > 0;

    /// <summary>
    /// Compared with == against the list's current last item, so when a follow-up is inserted after
    /// the final question, the base is no longer last and the button reads Next. With no
    /// QuestionData, both sides are null, which gives true. An empty list makes Last() throw.
    /// </summary>
    public bool IsLastQuestion => IsStartQuestion ? CurrentQuestion == QuestionData?.JobStartData?.JobStartQuestions.Last() : CurrentQuestion == QuestionData?.JobStopData?.JobStopQuestions.Last();


    public string? NextButtonText => GetNextButtonText();
    
    public string? CurrentAnswer
    {
        get => currentAnswer;
        set
        {
            // Ordinal comparison, so a change in letter case alone still raises the notice; two
            // nulls count as equal.
            if (string.Equals(currentAnswer, value, StringComparison.Ordinal)) return;
            currentAnswer = value;
            OnPropertyChanged(nameof(CurrentAnswer));
        }
    }
    
    public List<CyrodorJobAnswer> JobAnswers
    {
        get => _jobAnswers;
        set
        {
            // List<T> does not override Equals, so this skips only when the very same list
            // instance is set again.
            if (Equals(_jobAnswers, value)) return;
            _jobAnswers = value;
            OnPropertyChanged(nameof(JobAnswers));
        }
    }
    
    public TimeSpan SelectedTime
    {
        get => _selectedTime;
        set
        {
            // Setting the time also sets CurrentAnswer, so two notices follow. The format holds
            // only hours and minutes, so 1.02:30 (26.5 hours) becomes "02:30".
            if (_selectedTime == value) return;
            _selectedTime = value;
            OnPropertyChanged(nameof(SelectedTime));

            // Set CurrentAnswer to the formatted string of the selected time.
            CurrentAnswer = _selectedTime.ToString(@"hh\:mm");
        }
    }


    /// <summary>
    /// Starts as an empty list, so SubmitAnswers can call ForEach without a null check unless the
    /// setter is given null.
    /// </summary>
    private List<CyrodorJobAnswer> _jobAnswers = new();


    /// <summary>
    /// Context factories are kept rather than contexts, so each submit creates its own short-lived
    /// contexts and disposes them.
    /// </summary>
    public JobQuestionModalViewModel(ApiJobSubmissionService apiJobSubmissionService, ApiLocationBasedConfigService apiLocationBasedConfigService, IDbContextFactory<CyrodorReadContext> readContext, IDbContextFactory<CyrodorWriteContext> writeContext)
    {
        _apiJobSubmissionService = apiJobSubmissionService;
        _apiLocationBasedConfigService = apiLocationBasedConfigService;
        _readContext = readContext;
        _writeContext = writeContext;
    }
    

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Saves the answers locally first, then sends them to the server. Any exception is written to
    /// the console and not rethrown; the result tells whether the answers were stored, so a failed
    /// send after the local save still counts, as it does for the job entries.
    /// </summary>
    public async Task<bool> SubmitAnswers()
    {
        var stored = false;
        try
        {
            await using CyrodorReadContext readCtx = await _readContext.CreateDbContextAsync();
            await using CyrodorWriteContext writeCtx = await _writeContext.CreateDbContextAsync();

            // A missing start or stop payload gives work order 0. A null QuestionData throws here,
            // which the catch below turns into a false result.
            var workOrderId = IsStartQuestion ? QuestionData.JobStartData?.WorkOrderId ?? 0 : QuestionData.JobStopData?.WorkOrderId ?? 0;

            // The newest job for the work order by CreateDate wins. When none is found, the
            // answers get an empty CyrodorJobId rather than failing.
            ClientJobEntry job = await readCtx.Jobs.OrderByDescending(i => i.CreateDate).FirstOrDefaultAsync(i => i.WorkOrderId == workOrderId);
            // When no crew member is logged in, employee is null and reading its Id below throws.
            // Nothing is saved then, and the method returns false.
            ClientEmployee? employee = await readCtx.CrewMembers.FirstOrDefaultAsync(i => i.IsLoggedIn);
            
            List<CyrodorJobAnswer> updatedAnswers = new();
            // The with expression makes copies, so the entries in JobAnswers keep their original
            // ids; only the copies are saved and sent.
            JobAnswers.ForEach(answer => updatedAnswers.Add(answer with {CyrodorJobId = job?.UniqueId ?? string.Empty, EmployeeId = employee.Id}));
              
            
            writeCtx.AddRange(updatedAnswers);  
            await writeCtx.SaveChangesAsync();
            stored = true;

            await _apiLocationBasedConfigService.SubmitAnswers(updatedAnswers);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }

        return stored;
    }


    private string GetNextButtonText()
    {
        return IsLastQuestion ? "Submit" : "Next";
    }
    

    /// <summary>
    /// The current question is the base and the current index is the insert point. A null
    /// CurrentQuestion throws inside ProcessFollowupQuestions when its AnswerValueType is read.
    /// </summary>
    public void HandleFollowupQuestion(CyrodorJobAnswer? answer)
    {
        var baseQuestion = CurrentQuestion;
        var insertIndex = CurrentQuestionIndex;
        ProcessFollowupQuestions(answer, insertIndex, baseQuestion);
    }

    /// <summary>
    /// Undoes the follow-ups the answer to the question at baseIndex inserted right after it (only
    /// inserted questions have a parent), so a changed answer gets only its own follow-ups.
    /// </summary>
    public void RemoveFollowupQuestions(int baseIndex)
    {
        var queue = IsStartQuestion ? QuestionData.JobStartData.JobStartQuestions : QuestionData.JobStopData.JobStopQuestions;
        // Removal stops at the first question without a parent, which is the next original
        // question. For [A, F1, F2, B] and baseIndex 0, F1 and F2 go, leaving [A, B]. Inserted
        // follow-ups of follow-ups also carry a parent id, so a whole chain is removed.
        while (baseIndex + 1 < queue.Count && queue[baseIndex + 1].ParentQuestionId != null)
            queue.RemoveAt(baseIndex + 1);
    }

    /// <summary>
    /// Inserts the follow-up for one answer into the live question list: the one whose condition
    /// matches the answer, else one with an empty condition.
    /// </summary>
    private void ProcessFollowupQuestions(CyrodorJobAnswer? answer, int insertIndex, CyrodorJobQuestion? baseQuestion)
    {
        List<string> answerStrings = new();
        // Boolean answers are matched in both spellings, so "True" can pick a follow-up
        // conditioned "Yes". The switch is case-sensitive, so "true" or a null answer leaves the
        // list empty and only the empty-condition fallback can apply.
        if (baseQuestion.AnswerValueType?.Equals("Boolean", StringComparison.OrdinalIgnoreCase) == true)
        {
            switch (answer?.Answer)
            {
                case "Yes":
                case "True":
                    answerStrings.Add("Yes");
                    answerStrings.Add("True");
                    break;
                case "No":
                case "False":
                    answerStrings.Add("No");
                    answerStrings.Add("False");
                    break;
            }
        }
        else
        {
            // Any other type uses the raw answer string, so answer must not be null here.
            answerStrings.Add(answer.Answer);
        }

        // Conditions are compared ignoring case, and the first match wins. For answer "True" with
        // follow-ups conditioned "yes" and "", the "yes" one is chosen; only when nothing matches
        // is the first follow-up with a null or empty condition used.
        CyrodorJobQuestion? followupQuestion = baseQuestion.FollowupQuestions
            .FirstOrDefault(fq => 
                answerStrings.Any(ans => ans.Equals(fq.QuestionCondition, StringComparison.OrdinalIgnoreCase))) 
            ?? baseQuestion.FollowupQuestions.FirstOrDefault(i => string.IsNullOrEmpty(i.QuestionCondition));

        // No follow-up means the list is left as it is.
        if (followupQuestion == null)
            return;

        // Take only the properties you want
        CyrodorJobQuestion qToInsert = new CyrodorJobQuestion
        {
            Id = followupQuestion.Id,
            MmsQuestionId = followupQuestion.MmsQuestionId,
            Question = followupQuestion.Question,
            ParentQuestionId = baseQuestion.MmsQuestionId,  // Use baseQuestion's id as the parent identifier
            LocationId = baseQuestion.LocationId,
            IsJobStart = baseQuestion.IsJobStart,
            IsJobEnd = baseQuestion.IsJobEnd,
            IsRequired = baseQuestion.IsRequired,
            IsActive = baseQuestion.IsActive,
            AnswerValueType = followupQuestion.AnswerValueType,
            DropdownAnswerOptions = followupQuestion.DropdownAnswerOptions,
            FollowupQuestions = followupQuestion.FollowupQuestions
        };

        // The list is the modal's own (a question may be asked at both start and stop).
        List<CyrodorJobQuestion> queue = IsStartQuestion ? QuestionData.JobStartData.JobStartQuestions : QuestionData.JobStopData.JobStopQuestions;

        // The follow-up goes directly after its base. Its own follow-ups are chosen when it is
        // answered, since every answered question comes through here.
        insertIndex++;
        // Later questions shift down by one. Handling the same base again without
        // RemoveFollowupQuestions would place a second follow-up ahead of the first.
        queue.Insert(insertIndex, qToInsert);
    }
}
