using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Services;
using Cyrodor.Client.Views;
using Cyrodor.Stubs;
using Cyrodor.Tests.Api;
using Cyrodor.Tests.App;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Cyrodor.Tests.App.AppFixture;

namespace Cyrodor.Tests.Jobs;

[Collection(ServerCollection.Name)]
public class CrewAndSettingsTests(ServerFixture server)
{
    static ClientEmployee Member(int id, EmployeeState state = EmployeeState.OffJob) =>
        new() { Id = id, Name = $"Member {id}", LocationId = 28, JobState = state };

    static int[] Crew(AppFixture app)
    {
        using var db = app.Read();
        return db.CrewMembers.Select(i => i.Id).OrderBy(i => i).ToArray();
    }

    static void Alerted(AppFixture app, string message) =>
        Assert.Equal(TranslateHelper.Translate(message), Assert.Single(app.Phone.Alerts).Message);

    [Theory]
    [InlineData("", "5", null, new[] { 2, 5 })]
    [InlineData("network off", "5", "NoConnectionAddCrew", new[] { 2 })]
    [InlineData("", "0", "InvalidEmployeeMessage", new[] { 2 })]
    [InlineData("", "2", "CrewMemberExistsMessage", new[] { 2 })]
    [InlineData("", "99", "InvalidEmployeeMissing", new[] { 2 })]
    public void AddCrewMember_StoresTheServersEmployee_OrRefusesWithAnAlert(string before, string id, string? message, int[] crew)
    {
        using var app = AppFixture.Start(server, Maria);
        app.Phone.Command("tap Manage Crew");
        app.Phone.Command("tap Add");
        if (before != "") app.Phone.Command(before);

        app.Phone.Command($"type entry1 {id}");
        app.Phone.Command("tap Add");

        Assert.Equal(crew, Crew(app));
        if (message == null)
        {
            var page = Assert.IsType<ManageCrewPage>(app.Page);
            Assert.Equal("Luis Herrera", page.ViewModel.AvailableCrew.Last().Name);
        }
        else
        {
            Alerted(app, message);
            Assert.IsType<AddCrewMemberPage>(app.Page);
        }
    }

    [Fact]
    public void RemoveLocalEmployee_YesRemoves_CancelKeeps_AndTheWorkerOrAMemberOnAJobStays()
    {
        using var app = AppFixture.Start(server, Maria);
        app.Store(Member(3), Member(4, EmployeeState.OnJob));
        app.Phone.Command("tap Manage Crew");

        app.Phone.Command("tap list1 2");
        app.Phone.Command("tap Cancel");
        Assert.Equal([2, 3, 4], Crew(app));
        app.Phone.Command("tap list1 2");
        app.Phone.Command("tap Yes");
        Assert.Equal([2, 4], Crew(app));
        Assert.Equal([2, 4], ((ManageCrewPage)app.Page).ViewModel.AvailableCrew.Select(i => i.Id));

        app.Phone.Command("tap list1 2");
        Alerted(app, "EmployeeOnJobMessage");
        app.Phone.Command("answer cancel");
        app.Phone.Command("tap list1 1");
        Assert.IsType<ManageCrewPage>(app.Page);
        Assert.Equal([2, 4], Crew(app));
    }

    [Theory]
    [InlineData(true, 5, new[] { 3, 5 })]
    [InlineData(false, 5, new[] { 1, 3, 4 })]
    [InlineData(true, 99, new[] { 3, 99 })] // the server does not know 99: the upload fails
    public void ManageCrewDone_UploadsTheCrewWhenOnline_AndGoesBack(bool online, int member, int[] serverCrew)
    {
        using var app = AppFixture.Start(server, Maria);
        app.Store(Member(3), Member(member));
        app.Phone.Command("tap Manage Crew");
        if (!online) app.Phone.Command("network off");

        app.Phone.Command("tap Done");

        if (member == 99)
        {
            Alerted(app, "UploadCrewFailedMessage");
            app.Phone.Command("answer ok");
        }
        Assert.IsType<MainPage>(app.Page);
        Assert.Equal(serverCrew, server.State.Crews[2].Order());
    }

    static ClientJobEntry Job(string id, JobStatus status, bool ended, bool failed = false) => new()
    {
        UniqueId = id, WorkOrderId = 1001, EmployeeId = 2, Status = status, FailedToSubmit = failed,
        StartTime = DateTime.Today.AddHours(7), EndTime = ended ? DateTime.Today.AddHours(9) : null
    };

    [Fact]
    public void SubmitJobs_SendsStoppedPausedAndFailedEntries_AndMarksTheEndedOnesSubmitted()
    {
        using var app = AppFixture.Start(server, Maria);
        app.Store(Job("stopped", JobStatus.Stopped, true), Job("paused", JobStatus.Paused, false),
            Job("failed", JobStatus.Active, true, true), Job("submitted", JobStatus.Submitted, true),
            Job("active", JobStatus.Active, false),
            new ClientMaterialEntry { JobId = "stopped", Quantity = 2 }, new ClientMaterialEntry { JobId = "active", Quantity = 1 });
        app.Phone.Command("tap settings.svg");

        app.Phone.Command("tap Submit Jobs");
        app.Phone.Command("answer yes");

        Alerted(app, "SubmitJobsSuccessMessage");
        Assert.Equal(["failed", "paused", "stopped"], server.State.Jobs.Select(i => i.UniqueId).Order());
        Assert.Equal("stopped", Assert.Single(server.State.Materials).JobId);
        using (var db = app.Read())
        {
            var stored = db.Jobs.ToDictionary(i => i.UniqueId, i => (i.Status, i.FailedToSubmit));
            Assert.Equal((JobStatus.Submitted, false), stored["stopped"]);
            Assert.Equal((JobStatus.Submitted, false), stored["failed"]);
            Assert.Equal((JobStatus.Paused, false), stored["paused"]);
            Assert.Equal((JobStatus.Active, false), stored["active"]);
        }

        // A second run sends only what is still pending.
        server.State.Jobs.Clear();
        app.Phone.Command("answer ok");
        app.Phone.Command("tap Submit Jobs");
        app.Phone.Command("answer yes");
        Assert.Equal("paused", Assert.Single(server.State.Jobs).UniqueId);

        // With the server down the worker is told, and nothing is marked submitted.
        app.Phone.Command("answer ok");
        ApiSettings.BaseAddress = ServerFixture.DownAddress();
        app.Phone.Command("tap Submit Jobs");
        app.Phone.Command("answer yes");
        Alerted(app, "SubmitJobsFailedMessage");
        Assert.Equal(JobStatus.Paused, app.Read().Jobs.Single(i => i.UniqueId == "paused").Status);
    }

    [Theory]
    [InlineData(true, new[] { 4, 2, 3 })]
    [InlineData(false, new[] { 2, 3 })]
    public void DisplayAllCrew_IsSentAndStored_AndStartJobListsTheCrewAccordingly(bool show, int[] listed)
    {
        using var app = AppFixture.Start(server, Maria);
        app.Store(Member(3), Member(4, EmployeeState.OnJob), new ClientUserSettings { EmployeeId = 2, DisplayAllCrew = !show });
        app.Phone.Command("tap settings.svg");

        app.Phone.Command($"check switch1 {(show ? "on" : "off")}");

        Assert.Equal(show, server.State.Settings.Single(i => i.EmployeeId == 2).DisplayAllCrew);
        using (var db = app.Read())
        {
            Assert.Equal(show, db.UserSettings.Single().DisplayAllCrew);
        }
        app.Phone.Command("back");
        app.Phone.Command("tap Start Job");
        Assert.Equal(listed, Assert.IsType<JobStartTabPage>(app.Page).ViewModel.CrewMembers.Select(i => i.Id));
    }

    [Theory]
    [InlineData("Download Crew", "", "DownloadCrewSuccessMessage", new[] { 1, 2, 3, 4 }, new[] { 1, 3, 4 })]
    [InlineData("Download Crew", "empty", "DownloadCrewFailedMessage", new[] { 2, 5 }, new int[0])]
    [InlineData("Download Crew", "network off", "NoConnectionDownload", new[] { 2, 5 }, new[] { 1, 3, 4 })]
    [InlineData("Upload Crew", "", "UploadCrewSuccessMessage", new[] { 2, 5 }, new[] { 5 })]
    [InlineData("Upload Crew", "unknown", "UploadCrewFailedMessage", new[] { 2, 5, 99 }, new[] { 5, 99 })]
    [InlineData("Upload Crew", "network off", "NoConnectionUpload", new[] { 2, 5 }, new[] { 1, 3, 4 })]
    public void DownloadAndUploadCrew_ReplaceOneSideWithTheOther(string action, string before, string message, int[] local, int[] remote)
    {
        using var app = AppFixture.Start(server, Maria);
        app.Store(Member(5));
        if (before == "empty") server.State.Crews[2].Clear();
        if (before == "unknown") app.Store(Member(99));
        app.Phone.Command("tap settings.svg");
        if (before == "network off") app.Phone.Command(before);

        app.Phone.Command($"tap {action}");
        if (before != "network off") app.Phone.Command("answer yes");

        Alerted(app, message);
        Assert.Equal(local, Crew(app));
        using (var db = app.Read())
        {
            Assert.Equal(2, db.CrewMembers.Single(i => i.IsLoggedIn).Id);
        }
        Assert.Equal(remote, server.State.Crews[2].Order());
    }

    [Theory]
    [InlineData(34, false)]
    [InlineData(29, true)]
    public void ClearCache_DeletesTheDatabase_FromAndroid11(int sdk, bool kept)
    {
        using var app = AppFixture.Start(server, Maria, f => f.SdkInt = sdk);
        app.Phone.Command("tap settings.svg");

        app.Phone.Command("tap Clear Cache");
        app.Phone.Command("answer yes");

        Assert.Equal(kept, File.Exists(Path.Combine(DeviceHost.Facts.DataFolder, "CyrodorLocalDb.db3")));
    }
}
