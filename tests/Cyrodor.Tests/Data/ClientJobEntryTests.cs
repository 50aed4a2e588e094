using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Enums;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;
using Xunit;

namespace Cyrodor.Tests.Data;

public class ClientJobEntryTests
{
    static readonly List<ClientEmployee> Crew = [new() { Id = 1 }, new() { Id = 2 }];

    static ClientJobEntry Started() =>
        ClientJobEntry.StartJob(500, JobType.Service, Crew, "555", "14", new LocationData(1.5, 2.5), 1, "1.0")[0];

    [Fact]
    public void StartJob_GivesOneActiveEntryPerCrewMember_EachWithItsOwnUniqueId()
    {
        var jobs = ClientJobEntry.StartJob(500, JobType.Service, Crew, "555", "14", new LocationData(1.5, 2.5), 1, "1.0");

        Assert.Equal(new[] { 1, 2 }, jobs.Select(i => i.EmployeeId));
        Assert.All(jobs, i => Assert.Equal(JobStatus.Active, i.Status));
        Assert.All(jobs, i => Assert.True(i.ShouldHaveMaterial));
        Assert.Equal(2, jobs.Select(i => i.UniqueId).Distinct().Count());
        Assert.Equal(1.5, jobs[0].StartLatitude);
    }

    [Fact]
    public void PauseThenResume_ClosesTheOldEntryAtItsPauseTime_AndStartsANewActiveOne()
    {
        var paused = Started().PauseJob(new LocationData(3, 4));
        Assert.Equal(JobStatus.Paused, paused.Status);
        Assert.Equal(3, paused.EndLatitude);

        var (original, resumed) = paused.ResumeJob(new LocationData(5, 6));

        Assert.Equal(paused.PauseTime, original.EndTime);
        Assert.Equal(JobStatus.Submitted, original.Status);
        Assert.Equal(JobStatus.Active, resumed.Status);
        Assert.Null(resumed.EndTime);
        Assert.Null(resumed.PauseTime);
        Assert.Equal(5, resumed.StartLatitude);
        Assert.NotEqual(original.UniqueId, resumed.UniqueId);
    }

    [Fact]
    public void StopJob_EndsAPausedEntryAtItsPauseTime_AndAnActiveOneNow()
    {
        var paused = Started().PauseJob(new LocationData(null, null)) with { PauseTime = DateTime.Now.AddHours(-2) };
        var stoppedPaused = paused.StopJob(true);
        Assert.Equal(paused.PauseTime, stoppedPaused.EndTime);
        Assert.Equal(JobStatus.Stopped, stoppedPaused.Status);
        Assert.True(stoppedPaused.IsComplete);
        Assert.Null(stoppedPaused.PauseTime);

        var stoppedActive = Started().StopJob();
        Assert.InRange(stoppedActive.EndTime!.Value, DateTime.Now.AddMinutes(-1), DateTime.Now);
        Assert.Equal(JobStatus.Submitted, stoppedActive.MarkSubmitted().Status);
    }

    [Fact]
    public void AddCrewMember_CopiesTheRunningJobsStateIntoNewEntries()
    {
        var job = Started() with { Comment = "note" };

        var added = ClientJobEntry.AddCrewMember(job, [new ClientEmployee { Id = 9 }], new LocationData(7, 8), 1);

        var entry = Assert.Single(added);
        Assert.Equal((9, 500, JobStatus.Active, "note", JobType.Service), (entry.EmployeeId, entry.WorkOrderId, entry.Status, entry.Comment, entry.Type));
        Assert.NotEqual(job.UniqueId, entry.UniqueId);
    }

    [Theory]
    [InlineData(JobType.Plow, JobTypeOld.PlowOnly)]
    [InlineData(JobType.Salt, JobTypeOld.PlowAndSalt)]
    public void LegacyConversion_MapsEachPlowKindBothWays(JobType type, JobTypeOld old)
    {
        var converted = JobEntry.ToJobEntryOld(new JobEntry { Type = type });

        Assert.Equal(old, converted.Type);
        Assert.Equal(type, JobEntryOld.ToJobEntry(converted).Type);
    }
}
