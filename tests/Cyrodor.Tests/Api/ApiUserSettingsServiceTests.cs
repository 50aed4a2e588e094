using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Client.Data.Models;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiUserSettingsServiceTests
{
    readonly ApiUserSettingsService api = new();

    public ApiUserSettingsServiceTests(ServerFixture server) => server.Reset();

    [Fact]
    public async Task UpdateSettings_UpsertsByEmployee_GetSettingsIsNullWithoutAny()
    {
        Assert.Null(await api.GetSettings(3));

        await api.UpdateSettings(new ClientUserSettings { Id = 0, EmployeeId = 3, DisplayAllCrew = true });
        await api.UpdateSettings(new ClientUserSettings { Id = 0, EmployeeId = 2, DisplayAllCrew = false });

        var created = await api.GetSettings(3);
        var updated = await api.GetSettings(2);
        Assert.Equal((2, true), (created.Id, created.DisplayAllCrew));
        Assert.Equal((1, false), (updated.Id, updated.DisplayAllCrew));
    }
}
