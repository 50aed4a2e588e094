using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiSystemConfigService : ApiService
{
    /// <summary>
    /// The background services' intervals: LocationSubmitInterval, LocationRequestInterval,
    /// LocationRequestDistance and JobSubmitInterval.
    /// </summary>
    public Task<List<ClientSystemConfig>> GetForegroundServiceConfigAsync() =>
        SendAsync<List<ClientSystemConfig>>(HttpMethod.Get, "api/system-config/foreground-service");

    /// <summary>
    /// Null when the location has no configuration.
    /// </summary>
    public Task<CyrodorGeneralConfiguration> GetGeneralConfigAsync(int locationId) =>
        SendAsync<CyrodorGeneralConfiguration>(HttpMethod.Get, $"api/locations/{locationId}/general-config", nullWhenNotFound: true);

    public Task<SnowMonthDto> GetSnowMonthsAsync() =>
        SendAsync<SnowMonthDto>(HttpMethod.Get, "api/system-config/snow-months");

    public Task<decimal> GetHeatIndexThresholdAsync() =>
        SendAsync<decimal>(HttpMethod.Get, "api/system-config/heat-index-threshold");
}
