using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiJobSubmissionService : ApiService
{
    /// <summary>
    /// Sends jobs and materials; the server stores them by UniqueId and JobId and echoes what it
    /// stored.
    /// </summary>
    public Task<ClientSubmissionEntry> SubmitJobTransaction(ClientSubmissionEntry entry) =>
        SendAsync<ClientSubmissionEntry>(HttpMethod.Post, "api/jobs/transactions", entry);
}
