using Cyrodor.Client.Data.ApiServices;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiVersionServiceTests
{
    public ApiVersionServiceTests(ServerFixture server) => server.Reset();

    [Fact]
    public async Task GetVersionInfo_GivesTheLatestVersion()
    {
        var version = await new ApiVersionService().GetVersionInfo();

        Assert.Equal((42, "4.2.0"), (version.VersionCode, version.VersionName));
    }
}
