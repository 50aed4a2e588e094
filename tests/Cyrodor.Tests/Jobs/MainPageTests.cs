using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Views;
using Cyrodor.Tests.Api;
using Cyrodor.Tests.App;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Cyrodor.Tests.App.AppFixture;

namespace Cyrodor.Tests.Jobs;

[Collection(ServerCollection.Name)]
public class MainPageTests(ServerFixture server)
{
    static ClientJobEntry Job(int workOrderId, JobStatus status, DateTime start, bool failed = false) =>
        new() { WorkOrderId = workOrderId, EmployeeId = 2, Status = status, StartTime = start, FailedToSubmit = failed };

    [Fact]
    public void MainPage_ListsOpenAndWaitingJobs_AndEachButtonOpensItsPage()
    {
        using var app = AppFixture.Start(server, Maria);
        var now = DateTime.Now;
        app.Store(Job(1001, JobStatus.Active, now), Job(1001, JobStatus.Paused, now), Job(1002, JobStatus.Paused, now),
            Job(1003, JobStatus.Stopped, now), Job(1004, JobStatus.Submitted, now, failed: true), Job(1005, JobStatus.Submitted, now),
            Job(1006, JobStatus.Active, now, failed: true));

        var main = Assert.IsType<MainPage>(app.Page);
        app.Run(() => main.ViewModel!.GetRelevantJobIds());
        Assert.Equal(("1001, 1002, 1006", "1003, 1004, 1006"), (main.ViewModel!.ActiveJobIds, main.ViewModel.PendingJobIds));

        foreach (var (button, page) in new[] { ("Start Job", typeof(JobStartTabPage)), ("Manage Jobs", typeof(ManageJobPage)),
            ("View Time Report", typeof(TimeReportPage)), ("Manage Crew", typeof(ManageCrewPage)),
            ("Manage Heat Stress", typeof(ManageHeatStressPage)), ("settings.svg", typeof(SettingsPage)) })
        {
            app.Phone.Command($"tap {button}");
            Assert.IsType(page, app.Page);
            app.Phone.Command("back");
        }
    }

    [Theory]
    [InlineData("39", true)]
    [InlineData("40", false)]
    public void VersionCheck_OpensTheMismatchPage_OnlyWhenTheBuildIsBelowTheLocationsVersionCode(string build, bool mismatch)
    {
        using var app = AppFixture.Start(server, Maria, f => f.AppBuild = build);
        app.Phone.Command("wait 1");

        if (!mismatch)
        {
            Assert.IsType<MainPage>(app.Page);
            return;
        }
        var page = Assert.IsType<VersionMismatchPage>(app.Page);
        Assert.Equal("Your current version: 39. Minimum required version: 40", page.ViewModel.VersionMismatch);
        app.Phone.Command("tap Download");
        Assert.Contains(("link", "http://downloads.example/"), app.Shown);
    }

    [Fact]
    public void StoreLatestVersion_ReplacesAnOlderStoredVersion()
    {
        using var app = AppFixture.Start(server, Maria);
        var read = app.Services.GetRequiredService<IDbContextFactory<CyrodorReadContext>>();
        using (var write = app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext())
        {
            write.RemoveRange(write.Set<ClientVersionInfo>());
            write.Add(new ClientVersionInfo { VersionCode = 41, VersionName = "4.1.0" });
            write.SaveChanges();
        }

        app.Run(() => ((MainPage)app.Page).ViewModel!.StoreLatestVersion());

        Assert.Equal([42], read.CreateDbContext().VersionInfo.Select(i => i.VersionCode).ToList());
    }

    [Fact]
    public void Login_SchedulesEachReminderAtTodaysTime_RepeatingEveryRepeatFrequencyDays()
    {
        using var app = AppFixture.Start(server);
        app.Phone.Command("type entry1 2");
        app.Phone.Command("tap Log In");

        string Next(TimeSpan time, int days)
        {
            var at = DateTime.Today.Add(time);
            return $"{(at < DateTime.Now ? at.AddDays(days) : at):yyyy-MM-dd HH:mm}, every {days} days";
        }
        Assert.Contains(("scheduled", $"Start of day at {Next(new TimeSpan(6, 45, 0), 1)}"), app.Shown);
        Assert.Contains(("scheduled", $"Timesheets at {Next(new TimeSpan(15, 30, 0), 7)}"), app.Shown);
    }

    [Fact]
    public void TimeReport_ListsTheLastSevenDaysNewestFirst_AndItsLinkOpens()
    {
        using var app = AppFixture.Start(server, Maria);
        var today = DateTime.Today;
        app.Store(Job(1, JobStatus.Stopped, today.AddDays(-6).AddMinutes(30)), Job(2, JobStatus.Active, today.AddHours(1)),
            Job(3, JobStatus.Submitted, today.AddDays(-7).AddHours(23)), Job(4, JobStatus.Unknown, today), Job(5, JobStatus.Paused, today.AddDays(-2)));

        app.Phone.Command("tap View Time Report");
        var page = Assert.IsType<TimeReportPage>(app.Page);
        Assert.Equal([2, 5, 1], page.ViewModel.Jobs.Select(i => i.WorkOrderId));

        app.Phone.Command("tap View Official Time Report");
        Assert.Contains(("link", "https://time.example/"), app.Shown);
    }
}
