using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiUserSettingsService : ApiService
{
    /// <summary>
    /// Null when the employee has no settings on the server yet.
    /// </summary>
    public Task<ClientUserSettings> GetSettings(int employeeId) =>
        SendAsync<ClientUserSettings>(HttpMethod.Get, $"api/employees/{employeeId}/settings", nullWhenNotFound: true);

    public Task UpdateSettings(ClientUserSettings settings) =>
        SendAsync(HttpMethod.Put, $"api/employees/{settings.EmployeeId}/settings", settings);
}
