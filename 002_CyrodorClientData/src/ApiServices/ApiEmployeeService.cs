using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiEmployeeService : ApiService
{
    /// <summary>
    /// Verifies a phone login: the server compares the phone number with the employee's.
    /// </summary>
    public Task<ClientEmployee> VerifyLogin(int employeeId, string phoneNumber) =>
        SendAsync<ClientEmployee>(HttpMethod.Get, $"api/employees/{employeeId}/verify?phoneNumber={Uri.EscapeDataString(phoneNumber ?? string.Empty)}");

    /// <summary>
    /// Verifies a tablet login, which has no phone number to compare.
    /// </summary>
    public Task<ClientEmployee> VerifyTabletLogin(int employeeId) =>
        SendAsync<ClientEmployee>(HttpMethod.Get, $"api/employees/{employeeId}/verify-tablet");

    /// <summary>
    /// Null when the server doesn't know the id.
    /// </summary>
    public Task<ClientEmployee> GetEmployee(int employeeId, bool includeLocations) =>
        SendAsync<ClientEmployee>(HttpMethod.Get, $"api/employees/{employeeId}?includeLocations={includeLocations}", nullWhenNotFound: true);

    /// <summary>
    /// The leader's crew, without the leader.
    /// </summary>
    public Task<List<ClientEmployee>> DownloadCrew(int employeeId) =>
        SendAsync<List<ClientEmployee>>(HttpMethod.Get, $"api/employees/{employeeId}/crew");

    /// <summary>
    /// Replaces the leader's crew on the server and answers what it stored.
    /// </summary>
    public Task<List<ClientEmployee>> UploadCrew(int crewLeaderId, List<ClientEmployee> crew) =>
        SendAsync<List<ClientEmployee>>(HttpMethod.Put, $"api/employees/{crewLeaderId}/crew", crew);
}
