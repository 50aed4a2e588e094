using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Dtos;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiJobSubmissionServiceTests
{
    readonly ServerFixture server;
    readonly ApiJobSubmissionService api = new();

    public ApiJobSubmissionServiceTests(ServerFixture server)
    {
        this.server = server;
        server.Reset();
    }

    [Fact]
    public async Task SubmitJobTransaction_StoresJobsByUniqueIdAndMaterialsByJobId_AndEchoesThem()
    {
        var jobs = ClientJobEntry.StartJob(1001, JobType.Service, [new ClientEmployee { Id = 2 }, new ClientEmployee { Id = 3 }],
            "17155550102", "14", new LocationData(45.14, -89.15), 2, "4.2.0");
        Assert.Equal(2, (await api.SubmitJobTransaction(new ClientSubmissionEntry { JobEntries = jobs })).JobEntries.Count);

        var stopped = jobs[0].StopJob();
        var material = new ClientMaterialEntry { JobId = stopped.UniqueId, Quantity = 3, EmpId = 2, WorkId = 1001 };
        await api.SubmitJobTransaction(new ClientSubmissionEntry { MaterialEntries = [material with { Quantity = 1 }] });
        var echoed = await api.SubmitJobTransaction(new ClientSubmissionEntry { JobEntries = [stopped], MaterialEntries = [material] });

        Assert.Equal(stopped.UniqueId, Assert.Single(echoed.JobEntries).UniqueId);
        Assert.Equal(stopped.EndTime, echoed.JobEntries[0].EndTime);
        Assert.Equal(3, Assert.Single(echoed.MaterialEntries).Quantity);
        Assert.Equal(2, server.State.Jobs.Count);
        Assert.NotNull(server.State.Jobs.Single(i => i.UniqueId == stopped.UniqueId).EndTime);
        Assert.Equal(3, Assert.Single(server.State.Materials).Quantity);
    }

    [Fact]
    public async Task SubmitJobTransaction_ThrowsWhenTheServerIsDown()
    {
        ApiSettings.BaseAddress = ServerFixture.DownAddress();

        await Assert.ThrowsAsync<HttpRequestException>(() => api.SubmitJobTransaction(new ClientSubmissionEntry()));
    }
}
