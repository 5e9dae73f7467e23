/*
 * Pairs a device serial number with a push notification token.
 */
namespace DriverApp.Models
{
    public class PushTokenRequest
    {
        public string SerialNo { get; set; }
        public string PushToken { get; set; }
    }
}
