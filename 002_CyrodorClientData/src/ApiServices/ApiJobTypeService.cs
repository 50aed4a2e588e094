namespace Cyrodor.Client.Data.ApiServices;

public class ApiJobTypeService : ApiService
{
    /// <summary>
    /// The names of the location's job types in or out of the snow season.
    /// </summary>
    public Task<List<string>> GetJobTypesAsync(int locationId, bool isSnowSeason) =>
        SendAsync<List<string>>(HttpMethod.Get, $"api/locations/{locationId}/job-types?isSnowSeason={isSnowSeason}");
}
