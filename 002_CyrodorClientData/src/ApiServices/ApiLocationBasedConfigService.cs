using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiLocationBasedConfigService : ApiService
{
    /// <summary>
    /// The location's top-level questions with their follow-ups nested.
    /// </summary>
    public Task<List<CyrodorJobQuestion>> GetMtaJobQuestionsByLocation(int locationId) =>
        SendAsync<List<CyrodorJobQuestion>>(HttpMethod.Get, $"api/locations/{locationId}/job-questions");

    public Task<LocationValues> GetLocationValues(int locationId) =>
        SendAsync<LocationValues>(HttpMethod.Get, $"api/locations/{locationId}/values");

    public Task SubmitAnswers(List<CyrodorJobAnswer> answers) =>
        SendAsync(HttpMethod.Post, "api/job-answers", answers);
}
