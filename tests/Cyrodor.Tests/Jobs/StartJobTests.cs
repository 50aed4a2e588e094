using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Services;
using Cyrodor.Client.Views;
using Cyrodor.Client.Views.Modals;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;
using Cyrodor.Tests.Api;
using Cyrodor.Tests.App;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Cyrodor.Tests.App.AppFixture;

namespace Cyrodor.Tests.Jobs;

[Collection(ServerCollection.Name)]
public class StartJobTests(ServerFixture server)
{
    // Maria logged in, with her security locations (Antigo selected), on the Start Job page's Dispatch tab, refreshed.
    AppFixture OnDispatch()
    {
        var app = AppFixture.Start(server, Maria);
        app.Store(new SecurityLocation { Id = 28, Name = "Antigo WI", EmployeeId = 2, IsSelected = true },
            new SecurityLocation { Id = 31, Name = "Wausau WI", EmployeeId = 2 });
        app.Phone.Command("tap Start Job");
        app.Phone.Command("tap Dispatch");
        app.Phone.Command("refresh refresh1");
        return app;
    }

    [Fact]
    public void StartJob_AcknowledgesTheCrew_ThenStoresAndSendsTheJob()
    {
        using var app = AppFixture.Start(server, Maria);
        app.Store(new ClientEmployee { Id = 1, Name = "Dale Kowalski", LocationId = 28 }, new ClientEmployee { Id = 3, Name = "Tom Becker", LocationId = 28 });
        app.Phone.Command("tap Start Job");
        app.Phone.Command("pick picker1 Maintenance");
        app.Phone.Command("type entry1 1001");
        app.Phone.Command("check check1 on"); // Maria
        app.Phone.Command("check check2 on"); // Dale
        app.Phone.Command("tap Start");
        foreach (var button in new[] { "Next", "Submit" })
        {
            Assert.IsType<HeatStressAcknowledgement>(app.Page);
            app.Acknowledge(button);
        }

        Assert.Contains("1001", Assert.IsType<MainPage>(app.Page).ViewModel!.ActiveJobIds);
        using var read = app.Read();
        var jobs = read.Jobs.OrderBy(i => i.EmployeeId).ToList();
        Assert.Equal([1, 2], jobs.Select(i => i.EmployeeId));
        Assert.All(jobs, i => Assert.Equal((1001, JobType.Maintenance, JobStatus.Active, 45.1403, -89.1523), (i.WorkOrderId, i.Type, i.Status, i.StartLatitude, i.StartLongitude)));
        Assert.Equal([1, 2], read.LocationTrackingData.Where(i => i.WorkOrderId == 1001).Select(i => i.EmployeeId).OrderBy(i => i));
        Assert.Equal([EmployeeState.OnJob, EmployeeState.OnJob, EmployeeState.OffJob], read.CrewMembers.OrderBy(i => i.Id).Select(i => i.JobState));
        Assert.Equal(jobs.Select(i => i.UniqueId), server.State.Jobs.OrderBy(i => i.EmployeeId).Select(i => i.UniqueId));
        Assert.Equal([1, 2], server.State.HeatStressTracking.Where(i => i.Date.Date == DateTime.Today).Select(i => i.EmployeeId).Order());
    }

    [Fact]
    public void StartJob_WithTheServerAndWeatherDown_AsksTheCrewToAcknowledge_ThenStartsAndKeepsTheHeatTrackingOnThePhone()
    {
        using var app = AppFixture.Start(server, Maria);
        ApiSettings.BaseAddress = ApiSettings.WeatherAddress = ServerFixture.DownAddress();
        app.Phone.Command("tap Start Job");
        app.Phone.Command("pick picker1 Maintenance");
        app.Phone.Command("type entry1 1001");
        app.Phone.Command("check check1 on"); // Maria
        app.Phone.Command("tap Start");

        Assert.IsType<HeatStressAcknowledgement>(app.Page);
        app.Acknowledge("Submit");

        Assert.IsType<MainPage>(app.Page);
        using var read = app.Read();
        Assert.Equal(1001, read.Jobs.Single().WorkOrderId);
        Assert.Equal(2, read.HeatStressTracking.Single().EmployeeId);
    }

    [Theory]
    [InlineData(null, "1001", true)]
    [InlineData("Snow Removal", "1001", true)]
    [InlineData("Maintenance", null, true)]
    [InlineData("Maintenance", "1001", false)]
    public void StartJob_WithoutAJobTypeItKnows_AWorkOrderOrCrew_FailsBeforeAnyQuestion(string? jobType, string? workOrder, bool crew)
    {
        using var app = AppFixture.Start(server, Maria);
        app.Store(new CyrodorJobQuestion { MmsQuestionId = 101, Question = "Safe?", LocationId = 28, IsJobStart = true, AnswerValueType = "Boolean" });
        app.Phone.Command("tap Start Job");
        var page = Assert.IsType<JobStartTabPage>(app.Page);
        page.ViewModel.SelectedJobTypeString = jobType;
        if (workOrder != null) app.Phone.Command("type entry1 " + workOrder);
        if (crew) app.Phone.Command("check check1 on");

        app.Phone.Command("tap Start");

        Assert.Equal(TranslateHelper.Translate("StartJobFailTitle"), Assert.Single(app.Phone.Alerts).Title);
        Assert.Same(page, app.Page);
        using var read = app.Read();
        Assert.Empty(read.Jobs);
        Assert.Empty(server.State.Jobs);
        Assert.Equal(EmployeeState.OffJob, read.CrewMembers.Single().JobState);
    }

    static JobQuestionModal OpenQuestions(AppFixture app, List<CyrodorJobQuestion> questions, bool stop = false)
    {
        var modal = app.Pages.Get<JobQuestionModal, JobQuestionModalData>(stop
            ? new JobQuestionModalData { QuestionType = QuestionType.JobStop, JobStopData = new JobStopData { JobStopQuestions = questions, WorkOrderId = 1001 } }
            : new JobQuestionModalData { QuestionType = QuestionType.JobStart, JobStartData = new JobStartData { JobStartQuestions = questions, WorkOrderId = 1001 } });
        app.Run(() => app.Window.Navigation.PushModalAsync(modal));
        app.Phone.Settle();
        return modal;
    }

    [Fact]
    public void Questions_ABooleanFollowUpKeepsItsDropdown_PreviousUndoesIt_AndTheAnswersAreStoredAndSent()
    {
        using var app = AppFixture.Start(server, Maria);
        var followUp = new CyrodorJobQuestion { MmsQuestionId = 2, Question = "Why not?", IsJobStart = true, AnswerValueType = "Dropdown",
            DropdownAnswerOptions = "Ice, Wind,Dark", ParentQuestionId = 1, QuestionCondition = "False" };
        var questions = new List<CyrodorJobQuestion>
        {
            new() { MmsQuestionId = 1, Question = "Safe?", IsJobStart = true, AnswerValueType = "Boolean", FollowupQuestions = [followUp] },
            new() { MmsQuestionId = 3, Question = "Tool?", IsJobStart = true, AnswerValueType = "Dropdown", DropdownAnswerOptions = "Rake, Shovel" }
        };
        var modal = OpenQuestions(app, questions);

        app.Phone.Command("check radio2 on"); // "No" pairs with the condition "False"
        app.Phone.Command("tap Next");
        Assert.Equal("Why not?", modal.ViewModel.CurrentQuestionTitle);
        Assert.Equal(["Ice", "Wind", "Dark"], modal.ViewModel.CurrentDropdownResponses);
        app.Phone.Command("tap Previous");
        app.Phone.Command("check radio1 on");
        app.Phone.Command("tap Next");
        Assert.Equal("Tool?", modal.ViewModel.CurrentQuestionTitle);
        Assert.Equal(["Rake", "Shovel"], modal.ViewModel.CurrentDropdownResponses);
        app.Phone.Command("pick picker1 Shovel");
        app.Phone.Command("tap Submit");

        Assert.True(modal.Completion.IsCompletedSuccessfully);
        Assert.Empty(app.Window.Navigation.ModalStack);
        Assert.Equal([(1, "Yes"), (3, "Shovel")], app.Read().CyrodorJobAnswers.AsEnumerable().Select(i => (i.QuestionId, i.Answer)));
        Assert.Equal([(1, "Yes", 2), (3, "Shovel", 2)], server.State.JobAnswers.Select(i => (i.QuestionId, i.Answer, i.EmployeeId)));
    }

    [Fact]
    public void Questions_AFollowUpsOwnFollowUpIsChosenByItsOwnAnswer()
    {
        using var app = AppFixture.Start(server, Maria);
        var hazard = new CyrodorJobQuestion { MmsQuestionId = 2, Question = "Hazard?", IsJobStart = true, AnswerValueType = "Boolean", ParentQuestionId = 1, QuestionCondition = "No",
            FollowupQuestions =
            [
                new() { MmsQuestionId = 4, Question = "Fixed?", IsJobStart = true, AnswerValueType = "Boolean", ParentQuestionId = 2, QuestionCondition = "No" },
                new() { MmsQuestionId = 5, Question = "Reported?", IsJobStart = true, AnswerValueType = "Boolean", ParentQuestionId = 2, QuestionCondition = "Yes" }
            ] };
        var modal = OpenQuestions(app, [
            new() { MmsQuestionId = 1, Question = "Safe?", IsJobStart = true, AnswerValueType = "Boolean", FollowupQuestions = [hazard] },
            new() { MmsQuestionId = 3, Question = "Tool?", IsJobStart = true, AnswerValueType = "Dropdown", DropdownAnswerOptions = "Rake, Shovel" }]);

        var asked = new List<string>();
        foreach (var radio in new[] { "radio2", "radio1", "radio1" }) // No, then Yes to the hazard
        {
            app.Phone.Command($"check {radio} on");
            app.Phone.Command("tap Next");
            asked.Add(modal.ViewModel.CurrentQuestionTitle);
        }

        Assert.Equal(["Hazard?", "Reported?", "Tool?"], asked);
    }

    [Fact]
    public void Questions_AQuestionAskedAtStartAndStop_GetsItsFollowUpAtTheStop()
    {
        using var app = AppFixture.Start(server, Maria);
        var modal = OpenQuestions(app, [new() { MmsQuestionId = 1, Question = "Safe?", IsJobStart = true, IsJobEnd = true, AnswerValueType = "Boolean",
            FollowupQuestions = [new() { MmsQuestionId = 2, Question = "Why not?", AnswerValueType = "String", ParentQuestionId = 1, QuestionCondition = "No" }] },
            new() { MmsQuestionId = 3, Question = "Bags?", IsJobEnd = true, AnswerValueType = "Number" }], stop: true);

        app.Phone.Command("check radio2 on");
        app.Phone.Command("tap Next");

        Assert.Equal("Why not?", modal.ViewModel.CurrentQuestionTitle);
    }

    [Fact]
    public void StartJob_DoesNotStart_WhenTheAnswersCannotBeStored()
    {
        using var app = AppFixture.Start(server, Maria);
        app.Store(new CyrodorJobQuestion { MmsQuestionId = 103, Question = "Tool?", LocationId = 28, IsJobStart = true, AnswerValueType = "Dropdown", DropdownAnswerOptions = "Rake, Shovel" });
        app.Phone.Command("tap Start Job");
        app.Phone.Command("pick picker1 Maintenance");
        app.Phone.Command("type entry1 1001");
        app.Phone.Command("check check1 on"); // Maria
        app.Phone.Command("tap Start");
        app.Phone.Command("pick picker1 Shovel");
        using (var write = app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext())
        {
            write.Update(app.Read().CrewMembers.Single(i => i.Id == 2).Logout()); // the idle logout ran meanwhile
            write.SaveChanges();
        }

        app.Phone.Command("tap Submit");

        Assert.Equal(TranslateHelper.Translate("StartJobFailTitle"), Assert.Single(app.Phone.Alerts).Title);
        using var read = app.Read();
        Assert.Empty(read.Jobs);
        Assert.Empty(read.CyrodorJobAnswers);
    }

    [Fact]
    public void Dispatch_DoneSavesTheFilter_TheRefreshUsesIt_AndTappingAnOrderFillsManualEntry()
    {
        using var app = OnDispatch();
        var page = Assert.IsType<JobStartTabPage>(app.Page);
        Assert.Equal([1001, 1002], page.ViewModel.WorkOrders.Where(i => i.WorkOrderDate == DateTime.Today).Select(i => i.WorkOrderId)); // at Antigo
        app.Phone.Command("tap filter");
        app.Phone.Command("check check1 on"); // show memos
        app.Phone.Command("type entry2 Lawn"); // service
        app.Phone.Command("tap angle_down.svg"); // the locations
        app.Phone.Command("check check3 on"); // Wausau
        app.Phone.Command("tap Done");
        app.Phone.Command("refresh refresh1");

        Assert.Equal([(1001, true), (1004, false)], page.ViewModel.WorkOrders.Select(i => (i.WorkOrderId, i.ShowMemo)));
        app.Phone.Command("tap list1 1");
        Assert.Equal(TranslateHelper.Translate("ManualEntryTitle"), page.GetVisualTreeDescendants().OfType<Telerik.Maui.Controls.RadTabView>().Single().SelectedItem.HeaderText);
        Assert.Equal((1001, "Maintenance"), (page.ViewModel.WorkOrderId, page.ViewModel.SelectedJobTypeString));
    }

    [Fact]
    public void Queue_PlusAddsAndCheckRemoves_TheQueueRemovesClearsAndOpensStartJob()
    {
        using var app = OnDispatch();
        app.Phone.Command("tap list1 1 plus.svg");
        app.Phone.Command("tap list1 2 plus.svg");
        app.Phone.Command("tap list1 1 check.svg");
        app.Phone.Command("tap list1 1 plus.svg");
        Assert.Equal([("toast", "Added to queue"), ("toast", "Added to queue"), ("toast", "Removed from queue"), ("toast", "Added to queue")],
            app.Shown.Where(i => i.Kind == "toast"));
        Assert.Equal([1001, 1002], app.Read().QueuedWorkOrders.Select(i => i.WorkOrderId).OrderBy(i => i));

        app.Phone.Command("back");
        app.Phone.Command("tap settings.svg");
        app.Phone.Command("tap Manage Queue");
        var queue = Assert.IsType<QueuedWorkOrdersModal>(app.Page);
        app.Phone.Command("tap list1 1 check.svg");
        var left = queue.ViewModel.WorkOrders.Single().WorkOrderId;
        Assert.Equal([left], app.Read().QueuedWorkOrders.Select(i => i.WorkOrderId));
        app.Phone.Command("tap list1 1");
        Assert.Equal(left, Assert.IsType<JobStartTabPage>(app.Page).ViewModel.WorkOrderId);
        app.Phone.Command("back");
        app.Phone.Command("tap Clear Queue");
        Assert.Empty(queue.ViewModel.WorkOrders);
        Assert.Empty(app.Read().QueuedWorkOrders);
        app.Phone.Command("tap Done");
        Assert.IsType<MainPage>(app.Page);
    }
}
