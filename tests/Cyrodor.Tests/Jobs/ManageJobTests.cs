using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Services;
using Cyrodor.Client.Views;
using Cyrodor.Client.Views.Modals;
using Cyrodor.Domain.Enums;
using Cyrodor.Tests.Api;
using Cyrodor.Tests.App;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Cyrodor.Tests.App.AppFixture;

namespace Cyrodor.Tests.Jobs;

[Collection(ServerCollection.Name)]
public class ManageJobTests(ServerFixture server)
{
    static readonly string[] Names = ["", "Dale Kowalski", "Maria Santos", "Tom Becker", "Jenny Olson"];

    static List<T> Rows<T>(AppFixture app, Func<CyrodorReadContext, IQueryable<T>> query)
    {
        using var read = app.Read();
        return query(read).ToList();
    }

    static List<ClientJobEntry> Jobs(AppFixture app) => Rows(app, i => i.Jobs.OrderBy(j => j.Id));

    static T[] Save<T>(AppFixture app, bool update, params T[] rows) where T : class
    {
        using var write = app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext();
        if (update) write.UpdateRange(rows); else write.AddRange(rows);
        write.SaveChanges();
        return rows;
    }

    /// <summary>
    /// Work order 1001 open for the crew (on the job, acknowledged today), stored as Start Job stores
    /// it; Jenny Olson, unless on it, is crew off the job who has not acknowledged.
    /// </summary>
    public static ClientJobEntry[] Open(AppFixture app, JobType type, params int[] crew)
    {
        var employees = crew.Select(id => new ClientEmployee { Id = id, Name = Names[id], LocationId = 28, IsLoggedIn = id == 2,
            JobState = EmployeeState.OnJob, LastHeatStressAcknowledgement = DateTime.Now }).ToList();
        Save(app, true, employees.Where(i => i.Id == 2).ToArray());
        Save(app, false, employees.Where(i => i.Id != 2).Append(new ClientEmployee { Id = 4, Name = Names[4], LocationId = 28 })
            .DistinctBy(i => i.Id).ToArray());
        return Save(app, false, ClientJobEntry.StartJob(1001, type, employees, "17155550102", "14", new LocationData(45.1403, -89.1523), 2, "4.2.0").ToArray());
    }

    [Fact]
    public void ManageJobs_ListsTheOrder_PauseAndResume_AndAResumeTheServerMissesIsKeptForResending()
    {
        using var app = AppFixture.Start(server, Maria);
        var started = Open(app, JobType.Install, 2, 1);
        app.Phone.Command("tap Manage Jobs");
        var page = Assert.IsType<ManageJobPage>(app.Page);
        var order = Assert.Single(page.ViewModel.ActiveJobs);
        Assert.Equal((1001, "Northwoods Bank", "Lawn Maintenance", true, false), (order.WorkOrderId, order.Customer, order.Service, order.CanPause, order.CanResume));

        app.Phone.Command("tap list1 1 pause.png");
        app.Phone.Command("tap Cancel");
        Assert.All(Jobs(app), i => Assert.Equal(JobStatus.Active, i.Status));
        app.Phone.Command("tap list1 1 pause.png");
        app.Phone.Command("tap Yes");
        Assert.All(Jobs(app), i => Assert.Equal((JobStatus.Paused, 45.1403, true), (i.Status, i.EndLatitude, i.PauseTime != null)));
        Assert.True(Assert.Single(page.ViewModel.ActiveJobs).CanResume);

        app.Phone.Command("tap list1 1 resume.png");
        app.Phone.Command("tap Yes");
        var closed = Jobs(app).Where(i => i.Status == JobStatus.Submitted).ToList();
        var running = Jobs(app).Where(i => i.Status == JobStatus.Active).ToList();
        Assert.Equal(started.Select(i => i.UniqueId).Order(), closed.Select(i => i.UniqueId).Order());
        Assert.All(closed, i => Assert.Equal(i.PauseTime, i.EndTime));
        Assert.Equal([1, 2], running.Select(i => i.EmployeeId).Order());
        Assert.Equal(closed.Concat(running).Select(i => i.UniqueId).Order(), server.State.Jobs.Select(i => i.UniqueId).Order());

        app.Phone.Command("tap list1 1 pause.png");
        app.Phone.Command("tap Yes");
        ApiSettings.BaseAddress = ServerFixture.DownAddress();
        app.Phone.Command("tap list1 1 resume.png");
        app.Phone.Command("tap Yes");
        Assert.Equal(running.Select(i => i.UniqueId).Order(), Jobs(app).Where(i => i.FailedToSubmit).Select(i => i.UniqueId).Order());
        Assert.Equal(2, Jobs(app).Count(i => i.Status == JobStatus.Active));
        Assert.Equal(4, server.State.Jobs.Count);
    }

    [Fact]
    public void Resume_AfterCrewJoinedThePausedJob_ResumesEveryone()
    {
        using var app = AppFixture.Start(server, Maria);
        Open(app, JobType.Install, 2);
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 pause.png");
        app.Phone.Command("tap Yes");
        app.Phone.Command("tap list1 1 add_crew.png");
        app.Phone.Command("check check1 on"); // Jenny, off the job
        app.Phone.Command("tap Done");
        app.Acknowledge("Submit");

        app.Phone.Command("tap list1 1 resume.png");
        app.Phone.Command("tap Yes");

        Assert.IsType<ManageJobPage>(app.Page);
        Assert.Equal([2, 4], Jobs(app).Where(i => i.Status == JobStatus.Active).Select(i => i.EmployeeId).Order());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Resume_OfAJobPausedYesterday_HasTheUnacknowledgedAcknowledgeOnAHotDay_ThenResumes(bool coldDay)
    {
        using var app = AppFixture.Start(server, Maria, coldDay ? f => (f.Latitude, f.Longitude) = (43.5, -88.5) : null);
        var grids = server.State.Seed.WeatherGrids;
        grids[1] = grids[1] with { HeatIndex = Enumerable.Repeat<double?>(-20, 24).ToList() }; // below 0 F near Milwaukee
        var yesterday = DateTime.Now.AddDays(-1);
        Save(app, true, Open(app, JobType.Install, 2, 3).Select(i => i.PauseJob(null) with { PauseTime = yesterday }).ToArray());
        Save(app, true, Rows(app, i => i.CrewMembers.Where(c => c.Id == 3)).Select(i => i with { LastHeatStressAcknowledgement = yesterday }).ToArray());
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 resume.png");
        app.Phone.Command("tap Yes");
        if (!coldDay)
        {
            Assert.IsType<HeatStressAcknowledgement>(app.Page);
            app.Acknowledge("Submit");
        }

        Assert.IsType<ManageJobPage>(app.Page);
        Assert.Equal([2, 3], Jobs(app).Where(i => i.Status == JobStatus.Active).Select(i => i.EmployeeId).Order());
        Assert.Equal(4, server.State.Jobs.Count);
        Assert.Equal(coldDay ? yesterday.Date : DateTime.Today, Rows(app, i => i.CrewMembers.Where(c => c.Id == 3)).Single().LastHeatStressAcknowledgement?.Date);
    }

    [Fact]
    public void Comment_ShowsTheOrdersComment_SaveStoresItOnTheOpenEntries_CancelLeavesThem()
    {
        using var app = AppFixture.Start(server, Maria);
        Save(app, true, Open(app, JobType.Install, 2, 1).Select(i => i.AddComment("Gate code 4417")).ToArray());
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 comment.png");
        Assert.Equal("Gate code 4417", Assert.IsType<AddCommentPage>(app.Page).ViewModel.Comment);
        app.Phone.Command("type editor1 Dog in the yard");
        app.Phone.Command("tap Cancel");
        Assert.All(Jobs(app), i => Assert.Equal("Gate code 4417", i.Comment));

        app.Phone.Command("tap list1 1 comment.png");
        app.Phone.Command("type editor1 Dog in the yard");
        app.Phone.Command("tap Save");
        Assert.IsType<ManageJobPage>(app.Page);
        Assert.All(Jobs(app), i => Assert.Equal("Dog in the yard", i.Comment));
    }

    [Fact]
    public void Material_ShowsTheJobTypesUnit_AServerItCannotReachGivesAnAlert_ThenSaveSendsAndStoresIt()
    {
        using var app = AppFixture.Start(server, Maria);
        var job = Open(app, JobType.Install, 2)[0];
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 material.png");
        Assert.Equal(UnitOfMeasure.Length, Assert.IsType<MaterialPage>(app.Page).ViewModel.Uom);
        app.Phone.Command("type entry1 12");
        ApiSettings.BaseAddress = ServerFixture.DownAddress();
        app.Phone.Command("tap Save");
        Assert.Equal(TranslateHelper.Translate("ErrorSavingTitle"), Assert.Single(app.Phone.Alerts).Title);
        app.Phone.Command("answer ok");
        Assert.Empty(Rows(app, i => i.Materials));

        ApiSettings.BaseAddress = server.Address;
        app.Phone.Command("tap Save");
        Assert.IsType<ManageJobPage>(app.Page);
        var stored = Assert.Single(Rows(app, i => i.Materials));
        Assert.Equal((job.UniqueId, 12.0, UnitOfMeasure.Length), (stored.JobId, stored.Quantity, stored.UnitOfMeasure));
        Assert.Equal(job.UniqueId, Assert.Single(server.State.Materials).JobId);
        Assert.Equal(job.UniqueId, Assert.Single(server.State.Jobs).UniqueId);
    }

    [Fact]
    public void Material_StoredAtZero_IsUpdatedByTheNextSave()
    {
        using var app = AppFixture.Start(server, Maria);
        var job = Open(app, JobType.Install, 2)[0];
        app.Store(new ClientMaterialEntry { JobId = job.UniqueId, Quantity = 0, UnitOfMeasure = UnitOfMeasure.Length, WorkId = 1001, EmpId = 2 });
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 material.png");
        app.Phone.Command("type entry1 12");
        app.Phone.Command("tap Save");

        Assert.IsType<ManageJobPage>(app.Page);
        Assert.Equal(12.0, Assert.Single(Rows(app, i => i.Materials)).Quantity);
    }

    [Fact]
    public void AddCrew_TheNewCrewAcknowledgeFirst_ThenJoinTheRunningJob()
    {
        using var app = AppFixture.Start(server, Maria);
        Open(app, JobType.Install, 2);
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 add_crew.png");
        app.Phone.Command("check check1 on"); // Jenny, off the job
        app.Phone.Command("tap Done");
        Assert.IsType<HeatStressAcknowledgement>(app.Page);
        app.Acknowledge("Submit");

        Assert.IsType<ManageJobPage>(app.Page);
        var jenny = Jobs(app).Single(i => i.EmployeeId == 4);
        Assert.Equal((1001, JobType.Install, JobStatus.Active), (jenny.WorkOrderId, jenny.Type, jenny.Status));
        var crew = Rows(app, i => i.CrewMembers.Where(c => c.Id == 4)).Single();
        Assert.Equal((EmployeeState.OnJob, DateTime.Today), (crew.JobState, crew.LastHeatStressAcknowledgement?.Date));
        Assert.Equal(jenny.UniqueId, Assert.Single(server.State.Jobs).UniqueId);
    }

    [Fact]
    public void AddCrew_WithTheServerAndWeatherDown_TheNewCrewAcknowledge()
    {
        using var app = AppFixture.Start(server, Maria);
        Open(app, JobType.Install, 2);
        ApiSettings.BaseAddress = ApiSettings.WeatherAddress = ServerFixture.DownAddress();
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 add_crew.png");
        app.Phone.Command("check check1 on"); // Jenny, off the job
        app.Phone.Command("tap Done");

        Assert.Equal("Jenny Olson", Assert.IsType<HeatStressAcknowledgement>(app.Page).ViewModel.CurrentEmployee.Name);
    }

    [Fact]
    public void RemoveCrew_StopsTheSelectedCrewsEntries_ButNotEveryone_AndNotTheLastOne()
    {
        using var app = AppFixture.Start(server, Maria);
        Open(app, JobType.Install, 2, 1, 3);
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 remove_crew.png");
        foreach (var check in new[] { "check1", "check2", "check3" }) app.Phone.Command($"check {check} on");
        app.Phone.Command("tap Done");
        Assert.Equal(TranslateHelper.Translate("IncorrectActionTitle"), Assert.Single(app.Phone.Alerts).Title);
        app.Phone.Command("answer ok");
        app.Phone.Command("check check2 off"); // Maria stays
        app.Phone.Command("tap Done");

        Assert.IsType<ManageJobPage>(app.Page);
        Assert.Equal([(1, JobStatus.Stopped, true), (2, JobStatus.Active, false), (3, JobStatus.Stopped, true)],
            Jobs(app).OrderBy(i => i.EmployeeId).Select(i => (i.EmployeeId, i.Status, i.EndTime != null)));
        Assert.Equal([EmployeeState.OffJob, EmployeeState.OnJob, EmployeeState.OffJob], Rows(app, i => i.CrewMembers.Where(c => c.Id < 4).OrderBy(c => c.Id)).Select(i => i.JobState));
        Assert.Equal([1, 3], server.State.Jobs.Select(i => i.EmployeeId).Order());
        app.Phone.Command("tap list1 1 remove_crew.png");
        Assert.Equal(TranslateHelper.Translate("OneCrewMemberTitle"), Assert.Single(app.Phone.Alerts).Title);
        app.Phone.Command("answer ok");
        Assert.IsType<ManageJobPage>(app.Page);
    }

    [Fact]
    public void StartTimes_MoveByUpToTenMinutes_AFartherTimeIsRefusedWithItsToast_DoneSavesThem()
    {
        using var app = AppFixture.Start(server, Maria);
        Save(app, false, app.Run(() => app.Services.GetRequiredService<ApiSystemConfigService>().GetGeneralConfigAsync(28)));
        var eight = DateTime.Today.AddHours(8);
        Save(app, true, Open(app, JobType.Install, 2, 1).Select(i => i with { StartTime = eight }).ToArray());
        app.Phone.Command("tap Manage Jobs");
        app.Phone.Command("tap list1 1 stop.png");
        app.Phone.Command("tap Adjust Start Times");
        var adjust = Assert.IsType<StartTimeAdjustmentModal>(app.Page).ViewModel;
        app.Run(() => adjust.InitAsync()); // loaded again: the same two entries
        Assert.Equal([1, 2], adjust.JobEntries.Select(i => i.EmployeeId).Order());
        app.Phone.Command("screen");
        app.Phone.Command("time time1 07:52");
        app.Phone.Command("time time2 08:11");
        Assert.Equal(("toast", TranslateHelper.Translate("StartTimeWarning")), Assert.Single(app.Shown, i => i.Kind == "toast"));
        app.Phone.Command("tap Done");

        Assert.IsType<JobStopPage>(app.Page);
        Assert.Equal([eight.AddMinutes(-8), eight], Jobs(app).Select(i => i.StartTime).Order());
    }
}
