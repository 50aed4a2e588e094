/*
 * Push notification record that adds an init-only integer Id.
 */
using Cyrodor.Domain.Models;

namespace Cyrodor.Client.Data.Models;

public record ClientPushNotification : CyrodorPushNotification
{
    public int Id { get; init; }
}
