using Cyrodor.Client.Data.Models;

namespace Cyrodor.Client.Data.ApiServices;

public class ApiPushNotificationService : ApiService
{
    public Task<List<ClientPushNotification>> GetPushNotificationsAsync(int locationId) =>
        SendAsync<List<ClientPushNotification>>(HttpMethod.Get, $"api/locations/{locationId}/push-notifications");
}
