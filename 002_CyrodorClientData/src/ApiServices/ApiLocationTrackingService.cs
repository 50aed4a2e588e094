using Cyrodor.Client.Data.Models;
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.Data.ApiServices;

/// <summary>
/// Its caller has no try, so a failure answers false or null instead of throwing.
/// </summary>
public class ApiLocationTrackingService : ApiService
{
    public async Task<bool> SendLocationDataToServer(List<ClientLocationTracking> locations)
    {
        try
        {
            await SendAsync(HttpMethod.Post, "api/location-tracking", locations);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The entry the server already holds for a row it reported as a duplicate, else null.
    /// </summary>
    public async Task<DuplicateLocationTrackingEntry> GetDuplicateEntry(int id)
    {
        try
        {
            return await SendAsync<DuplicateLocationTrackingEntry>(HttpMethod.Get, $"api/location-tracking/{id}/duplicate", nullWhenNotFound: true);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
