using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Domain.Enums;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiJobTypeServiceTests
{
    readonly ApiJobTypeService api = new();

    public ApiJobTypeServiceTests(ServerFixture server) => server.Reset();

    [Fact]
    public async Task GetJobTypesAsync_DependsOnTheSeason_AndNamesParseAsJobTypes()
    {
        var snow = await api.GetJobTypesAsync(28, true);

        Assert.Equal([JobType.Maintenance, JobType.Service, JobType.Install, JobType.Plow, JobType.Salt, JobType.ShopSaltLoader], snow.Select(i => Enum.Parse<JobType>(i.Replace(" ", ""))));
        Assert.Equal(["Maintenance", "Service", "Install"], await api.GetJobTypesAsync(28, false));
    }
}
