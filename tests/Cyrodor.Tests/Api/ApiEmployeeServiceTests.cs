using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiEmployeeServiceTests
{
    readonly ServerFixture server;
    readonly ApiEmployeeService api = new();

    public ApiEmployeeServiceTests(ServerFixture server)
    {
        this.server = server;
        server.Reset();
    }

    [Fact]
    public async Task VerifyLogin_ComparesTheLineNumber_TabletStaysUndetermined_UnknownIdThrows()
    {
        var verified = await api.VerifyLogin(2, "17155550102");

        Assert.Equal(EmployeeVerificationState.Verified, verified.VerificationState);
        Assert.Equal((28, "Maria Santos"), (verified.LocationId, verified.Name));
        Assert.Equal([(28, 2, true), (31, 2, false)], verified.AvailableLocations.Select(i => (i.Id, i.EmployeeId, i.IsSelected)));
        Assert.Equal(EmployeeVerificationState.Mismatch, (await api.VerifyLogin(2, "")).VerificationState);
        Assert.Equal(EmployeeVerificationState.Verified, (await api.VerifyLogin(6, "4145550000")).VerificationState);
        Assert.Equal(EmployeeVerificationState.Undetermined, (await api.VerifyTabletLogin(3)).VerificationState);
        await Assert.ThrowsAsync<HttpRequestException>(() => api.VerifyLogin(99, "17155550102"));
    }

    [Fact]
    public async Task GetEmployee_IsNullForAnUnknownId()
    {
        var employee = await api.GetEmployee(3, false);

        Assert.Equal("Tom Becker", employee.Name);
        Assert.Empty(employee.AvailableLocations);
        Assert.Null(await api.GetEmployee(99, false));
    }

    [Fact]
    public async Task Crew_DownloadLeavesOutTheLeaderAndDuplicates_UploadReplacesIt()
    {
        server.State.Crews[2] = [1, 2, 3, 3, 4];

        Assert.Equal([1, 3, 4], (await api.DownloadCrew(2)).Select(i => i.Id));

        var stored = await api.UploadCrew(2, [new ClientEmployee { Id = 4 }, new ClientEmployee { Id = 6 }]);

        Assert.Equal([(4, "Jenny Olson"), (6, "Amy Nguyen")], stored.Select(i => (i.Id, i.Name)));
        Assert.Equal([4, 6], (await api.DownloadCrew(2)).Select(i => i.Id));
    }
}
