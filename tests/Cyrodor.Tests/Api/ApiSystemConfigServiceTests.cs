using Cyrodor.Client.Data.ApiServices;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiSystemConfigServiceTests
{
    readonly ApiSystemConfigService api = new();

    public ApiSystemConfigServiceTests(ServerFixture server) => server.Reset();

    [Fact]
    public async Task Configs_ComeFromTheServer_AnUnknownLocationHasNoGeneralConfig()
    {
        var intervals = await api.GetForegroundServiceConfigAsync();
        var general = await api.GetGeneralConfigAsync(28);
        var snow = await api.GetSnowMonthsAsync();

        Assert.Equal(["LocationSubmitInterval", "LocationRequestInterval", "LocationRequestDistance", "JobSubmitInterval"], intervals.Select(i => i.Name));
        Assert.All(intervals, i => Assert.Equal(0, i.Id));
        Assert.Equal((28, true, true, new TimeSpan(12, 0, 0), 11), (general.LocationId, general.RequireLocationTracking, general.AskLunchQuestion, general.LunchTime, general.SnowJobTypesStartMonth));
        Assert.Null(await api.GetGeneralConfigAsync(99));
        Assert.Equal((12, 3), (snow.StartSnowMonth, snow.EndSnowMonth));
        Assert.Equal(90m, await api.GetHeatIndexThresholdAsync());
    }
}
