using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Services;
using Cyrodor.Client.Views;
using Cyrodor.Client.Views.Modals;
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
public class StopJobTests(ServerFixture server)
{
    [Fact]
    public void Stop_WaitsForTheQuestions_ThenStopsSendsAndSubmitsTheJobUnderItsNewOrder_AndOpensTheQueue()
    {
        using var app = AppFixture.Start(server, Maria);
        using (var write = app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext())
        {
            write.AddRange(new ClientEmployee { Id = 1, Name = "Dale Kowalski", LocationId = 28 }, new ClientUserSettings { EmployeeId = 2 },
                new CyrodorJobQuestion { MmsQuestionId = 104, Question = "Bags?", LocationId = 28, IsJobEnd = true, AnswerValueType = "Number" },
                new QueuedWorkOrder { WorkOrderId = 1001, LocationId = 28 }, new QueuedWorkOrder { WorkOrderId = 1003, LocationId = 28 },
                app.Run(() => app.Services.GetRequiredService<ApiSystemConfigService>().GetGeneralConfigAsync(28)));
            write.SaveChanges();
        }
        app.Phone.Command("tap Start Job");
        app.Phone.Command("pick picker1 Maintenance");
        app.Phone.Command("type entry1 1001");
        app.Phone.Command("check check1 on"); // Maria
        app.Phone.Command("check check2 on"); // Dale
        app.Phone.Command("tap Start");
        foreach (var button in new[] { "Next", "Submit" })
        {
            app.Acknowledge(button);
        }
        app.Phone.Command("wait 1"); // the start outlives the handler
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 stop.png");
        app.Phone.Command("type entry1 1002");
        app.Phone.Command("check check1 on"); // Complete
        var stopping = DateTime.Now;
        app.Phone.Command("tap End Job");
        Assert.IsType<JobQuestionModal>(app.Page);
        Assert.All(app.Read().Jobs.ToList(), i => Assert.Equal(JobStatus.Active, i.Status));
        app.Phone.Command("type entry1 6");
        app.Phone.Command("tap Submit");

        Assert.IsType<QueuedWorkOrdersModal>(app.Page);
        Assert.Contains(("toast", TranslateHelper.Translate("JobStopSuccess")), app.Shown);
        using var read = app.Read();
        Assert.Equal([1003], read.QueuedWorkOrders.Select(i => i.WorkOrderId));
        var jobs = read.Jobs.OrderBy(i => i.EmployeeId).ToList();
        Assert.All(jobs, i => Assert.Equal((1002, JobStatus.Submitted, true, true), (i.WorkOrderId, i.Status, i.IsComplete, i.EndTime >= stopping)));
        Assert.All(read.CrewMembers.ToList(), i => Assert.Equal((EmployeeState.OffJob, true), (i.JobState, i.LastHeatStressAcknowledgement >= stopping)));
        Assert.True(read.UserSettings.Single().LastJobEndTime >= stopping);
        Assert.Empty(read.HeatStressAcknowledgements);
        Assert.Equal([1, 2], server.State.HeatStressAcknowledgements.Where(i => i.AcknowledgementDateTime.Date == DateTime.Today).Select(i => i.EmployeeId).Order());
        Assert.Equal(jobs.Select(i => (i.UniqueId, 1002, (bool?)true, i.EndTime)), server.State.Jobs.OrderBy(i => i.EmployeeId).Select(i => (i.UniqueId, i.WorkOrderId, i.IsComplete, i.EndTime)));
        Assert.Equal([104], server.State.JobAnswers.Select(i => i.QuestionId));
    }

    [Theory]
    [InlineData("NoMaterialTitle")]
    [InlineData("NoConnection")]
    [InlineData("ProcessingErrorTitle")]
    public void Stop_WithoutTheMaterialItNeeds_OfflineOrWhenTheServerFails_IsRefusedAndTheJobStaysOpen(string alert)
    {
        using var app = AppFixture.Start(server, Maria);
        ManageJobTests.Open(app, alert == "NoMaterialTitle" ? JobType.Service : JobType.Maintenance, 2, 1);
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 stop.png");
        if (alert == "NoConnection") app.Phone.Command("network off");
        if (alert == "ProcessingErrorTitle") ApiSettings.BaseAddress = ServerFixture.DownAddress();
        app.Phone.Command("tap End Job");

        Assert.Equal(TranslateHelper.Translate(alert), Assert.Single(app.Phone.Alerts).Title);
        app.Phone.Command("answer ok");
        Assert.IsType<JobStopPage>(app.Page);
        using var read = app.Read();
        Assert.All(read.Jobs.ToList(), i => Assert.Equal(JobStatus.Active, i.Status));
        Assert.All(read.CrewMembers.Where(i => i.Id < 3).ToList(), i => Assert.Equal(EmployeeState.OnJob, i.JobState));
        Assert.Empty(server.State.Jobs);
    }
}
