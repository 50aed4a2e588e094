using System.Globalization;
using Cyrodor.Client.Data.ApiServices;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiWeatherServiceTests
{
    readonly ApiWeatherService api = new();

    public ApiWeatherServiceTests(ServerFixture server) => server.Reset();

    [Fact]
    public async Task PointsGiveTheGrid_AndTheGridGivesTodaysHeatIndexAsTheAppReadsIt()
    {
        var point = (await api.GetNoaaWeatherProperties(45.14031234, -89.15234567)).Properties;
        Assert.Equal(("GRB", 53, 45), (point.GridId, point.GetGridXAsInt(), point.GetGridYAsInt()));

        var heatIndex = (await api.GetNoaaWeatherData(point.GridId, point.GetGridXAsInt(), point.GetGridYAsInt())).Properties.HeatIndex;

        // Read as LoginViewModel reads it: the written date must be today, degrees C become F.
        Assert.Equal(24, heatIndex.Values.Count(i =>
            DateTimeOffset.Parse(i.ValidTime.Split('/')[0], null, DateTimeStyles.RoundtripKind).DateTime.Date == DateTime.Today));
        Assert.Equal(93.56, heatIndex.Values.Max(i => i.Value * 9 / 5 + 32)!.Value, 2);
    }

    [Fact]
    public async Task Points_OutsideEveryGrid_Throws()
    {
        await Assert.ThrowsAsync<HttpRequestException>(() => api.GetNoaaWeatherProperties(51.5, -0.12));
    }
}
