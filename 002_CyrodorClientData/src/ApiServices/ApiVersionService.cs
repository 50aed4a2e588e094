using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiVersionService : ApiService
{
    public Task<ClientVersionInfo> GetVersionInfo() =>
        SendAsync<ClientVersionInfo>(HttpMethod.Get, "api/version");
}
