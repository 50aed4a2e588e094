using Cyrodor.Client.Data.ApiServices;
using Cyrodor.Domain.Enums;
using Xunit;

namespace Cyrodor.Tests.Api;

[Collection(ServerCollection.Name)]
public class ApiPushNotificationServiceTests
{
    readonly ApiPushNotificationService api = new();

    public ApiPushNotificationServiceTests(ServerFixture server) => server.Reset();

    [Fact]
    public async Task GetPushNotificationsAsync_GivesTheLocationsNotifications()
    {
        var notifications = await api.GetPushNotificationsAsync(28);

        Assert.Equal([(1, new TimeSpan(6, 45, 0), RepeatFrequency.Daily), (2, new TimeSpan(15, 30, 0), RepeatFrequency.Weekly)],
            notifications.Select(i => (i.NotificationId, i.NotificationTime, i.RepeatFrequency)));
        Assert.All(notifications, i => Assert.Equal(0, i.Id));
    }
}
