using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Models;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiLocationTrackingServiceTests
{
    readonly ServerFixture server;
    readonly ApiLocationTrackingService api = new();

    public ApiLocationTrackingServiceTests(ServerFixture server)
    {
        this.server = server;
        server.Reset();
    }

    [Fact]
    public async Task SendLocationData_StoresRows_AResentRowAnswersFalseAndIsFoundAsDuplicate()
    {
        var row = new ClientLocationTracking { Id = 7, EmployeeId = 2, DateStamp = new DateTime(2026, 7, 1, 8, 30, 0), Latitude = 45.1403, Longitude = -89.1523 };

        Assert.True(await api.SendLocationDataToServer([row]));
        Assert.False(await api.SendLocationDataToServer([row]));

        var duplicate = await api.GetDuplicateEntry(7);
        Assert.Equal((2, row.DateStamp, 45.1403, -89.1523), (duplicate.EmpId, duplicate.Timestamp, duplicate.Latitude, duplicate.Longitude));
        Assert.Null(await api.GetDuplicateEntry(8));
        Assert.Single(server.State.LocationTracking);
    }

    [Fact]
    public async Task SendLocationData_AnswersFalseAndNullWhenTheServerIsDown()
    {
        ApiSettings.BaseAddress = ServerFixture.DownAddress();

        Assert.False(await api.SendLocationDataToServer([new ClientLocationTracking { Id = 1 }]));
        Assert.Null(await api.GetDuplicateEntry(1));
    }
}
