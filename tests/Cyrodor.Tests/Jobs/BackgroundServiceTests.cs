using System.Collections;
using System.Reflection;
using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Contexts;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Client.Platforms.Android.Services;
using Cyrodor.Client.Platforms.Android.Services.Interfaces;
using Cyrodor.Domain.Enums;
using Cyrodor.Tests.Api;
using Cyrodor.Tests.App;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Cyrodor.Tests.App.AppFixture;

namespace Cyrodor.Tests.Jobs;

/// <summary>
/// The services run once per process (their timers and the location listener are static), so the
/// work each timer tick does is called here as the timer calls it, on the app of the test.
/// </summary>
[Collection(ServerCollection.Name)]
public class BackgroundServiceTests(ServerFixture server)
{
    static void Tick<TService>(AppFixture app, string work)
    {
        var method = typeof(TService).GetMethod(work, BindingFlags.NonPublic | BindingFlags.Static)!;
        app.Run(() => (Task)method.Invoke(null, new object[method.GetParameters().Length])!);
    }

    static CyrodorWriteContext Write(AppFixture app) =>
        app.Services.GetRequiredService<IDbContextFactory<CyrodorWriteContext>>().CreateDbContext();

    static ClientJobEntry Job(int workOrderId) =>
        ClientJobEntry.StartJob(workOrderId, JobType.Maintenance, [Maria], "7155550102", "14", null, 2, "4.2.0")[0];

    [Fact]
    public void Services_StartBelowAndroid9_WhereTheForegroundServicePermissionDoesNotExist()
    {
        using var app = AppFixture.Start(server, Maria, f => { f.SdkInt = 27; f.GrantedPermissions.Remove("android.permission.FOREGROUND_SERVICE"); });
        var running = (IDictionary)typeof(Android.Content.Context).GetField("RunningServices", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        running.Clear(); // the services earlier tests started

        app.Services.GetRequiredService<IForegroundServiceHandler>().StartForegroundServices();

        Assert.Contains(typeof(CyrodorJobSubmissionService), running.Keys.Cast<Type>());
    }

    [Fact]
    public void Tracking_StoresARowForAMoveAndForATick_TaggedWithTheOpenJob()
    {
        using var app = AppFixture.Start(server, Maria);
        var job = Job(1001).PauseJob(null);
        app.Store(Job(1002).StopJob(), job);

        app.Phone.Command("location 46.1 -90.1");
        Tick<CyrodorLocationTrackingService>(app, "SaveLocationTrackingData");

        using var read = app.Read();
        var rows = read.LocationTrackingData.Where(i => i.Latitude == 46.1 && i.Longitude == -90.1).ToList();
        Assert.Equal(2, rows.Count);
        Assert.All(rows, i => Assert.Equal((2, 1001, job.StartTime, false), (i.EmployeeId, i.WorkOrderId, i.StartTime, i.IsSubmittedToServer)));
    }

    [Fact]
    public void LocationUpload_MarksRowsSent_RemovesDuplicates_KeepsRowsWhileTheServerIsDown()
    {
        using var app = AppFixture.Start(server, Maria);
        var now = DateTime.Now;
        app.Store(Enumerable.Range(1, 101).Select(i => new ClientLocationTracking { EmployeeId = 2, DateStamp = now.AddSeconds(-i), Latitude = 45.14, Longitude = -89.15 }).ToArray());

        Tick<CyrodorLocationSubmissionService>(app, "SubmitLocationData");
        Assert.Equal(101, server.State.LocationTracking.Count);
        using (var write = Write(app))
        {
            Assert.All(write.LocationTrackingData, i => Assert.True(i.IsSubmittedToServer));
            write.LocationTrackingData.First().IsSubmittedToServer = false;
            write.SaveChanges();
        }

        Tick<CyrodorLocationSubmissionService>(app, "SubmitLocationData");
        using (var read = app.Read())
        {
            Assert.Equal(100, read.LocationTrackingData.Count());
        }

        app.Store(new ClientLocationTracking { EmployeeId = 2, DateStamp = now, Latitude = 45.2, Longitude = -89.2 });
        ApiSettings.BaseAddress = ServerFixture.DownAddress();
        Tick<CyrodorLocationSubmissionService>(app, "SubmitLocationData");
        server.Reset();

        using (var read = app.Read())
        {
            Assert.False(read.LocationTrackingData.Single(i => i.DateStamp == now).IsSubmittedToServer);
        }
    }

    [Fact]
    public void JobUpload_SendsOpenStoppedAndFailedEntries_MarksThoseEchoedWithAnEndSubmitted()
    {
        using var app = AppFixture.Start(server, Maria);
        var active = Job(1001);
        var paused = Job(1001).PauseJob(null);
        var stopped = Job(1002).StopJob(true);
        var failed = Job(1002).StopJob() with { FailedToSubmit = true };
        var submitted = Job(1002).StopJob().MarkSubmitted();
        app.Store(active, paused, stopped, failed, submitted,
            new ClientMaterialEntry { JobId = stopped.UniqueId, Quantity = 2.5, EmpId = 2, WorkId = 1002 });

        Tick<CyrodorJobSubmissionService>(app, "SubmitJobData");

        Assert.Equal(new[] { active, paused, stopped, failed }.Select(i => i.UniqueId).Order(), server.State.Jobs.Select(i => i.UniqueId).Order());
        Assert.Equal(stopped.UniqueId, Assert.Single(server.State.Materials).JobId);
        using var read = app.Read();
        var status = read.Jobs.ToDictionary(i => i.UniqueId, i => (i.Status, i.FailedToSubmit));
        Assert.Equal((JobStatus.Active, false), status[active.UniqueId]);
        Assert.Equal((JobStatus.Paused, false), status[paused.UniqueId]);
        Assert.Equal((JobStatus.Submitted, false), status[stopped.UniqueId]);
        Assert.Equal((JobStatus.Submitted, false), status[failed.UniqueId]);
    }
}
