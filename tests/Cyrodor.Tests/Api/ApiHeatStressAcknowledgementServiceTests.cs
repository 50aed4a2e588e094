using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Enums;
using Cyrodor.Domain.Models;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiHeatStressAcknowledgementServiceTests
{
    readonly ApiHeatStressAcknowledgementService api = new();

    public ApiHeatStressAcknowledgementServiceTests(ServerFixture server) => server.Reset();

    async Task<HeatStressStatus> StatusOn(int employeeId, int daysAgo) =>
        (await api.CheckHeatStressAcknowledgements([employeeId]))[0].Results.Single(i => i.Date == DateTime.Today.AddDays(-daysAgo)).Status;

    [Fact]
    public async Task Check_AnswersEachEmployeeAskedFromWhatIsStored()
    {
        var checks = await api.CheckHeatStressAcknowledgements([3, 2]);

        Assert.Equal([(3, "Tom Becker", 7), (2, "Maria Santos", 7)], checks.Select(i => (i.EmployeeId, i.EmployeeName, i.Results.Count)));
        Assert.False(checks[1].HasIssue);
        Assert.Equal(HeatStressStatus.NotNeeded, await StatusOn(3, 1));
        Assert.Equal(HeatStressStatus.IncompleteEntry, await StatusOn(4, 2));
        Assert.Equal(HeatStressStatus.NotAcknowledged, await StatusOn(6, 1));
        Assert.Equal(HeatStressStatus.NoInformation, await StatusOn(1, 3));
    }

    [Fact]
    public async Task TrackingAndAcknowledgements_AreStored_AndChangeTheCheck()
    {
        await api.SubmitHeatStressTrackingItems([new ClientHeatStressTracking { EmployeeId = 2, Date = DateTime.Now, HeatIndex = 96 }]);
        Assert.Equal(HeatStressStatus.NotAcknowledged, await StatusOn(2, 0));

        await api.CreateHeatStressAcknowledgements([new HeatStressAcknowledgementItem { EmployeeId = 2, SignatureData = [1], PhotoData = [2], Status = HeatStressStatus.Complete }]);
        Assert.Equal(HeatStressStatus.NotNeeded, await StatusOn(2, 0));
        Assert.Equal(DateTime.Today, (await new ApiEmployeeService().VerifyTabletLogin(2)).LastHeatStressAcknowledgement?.Date);
    }

    [Fact]
    public async Task CreateHeatStressAcknowledgements_ThrowsWhenTheServerIsDown()
    {
        ApiSettings.BaseAddress = ServerFixture.DownAddress();

        await Assert.ThrowsAsync<HttpRequestException>(() => api.CreateHeatStressAcknowledgements([new HeatStressAcknowledgementItem()]));
    }
}
