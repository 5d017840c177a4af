/*
 * Wraps a single URI string under the name NotificationUri.
 */
namespace StreamApiTestClient.Models
{
    public class Notification
    {
        public string NotificationUri { get; set;}
    }
}
