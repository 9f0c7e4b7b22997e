// Stand-in for the push-notification service (outside), compiled into Framework.Core: a
// notification is not sent anywhere; it is written to the message log.
namespace Framework.Manager
{
    public static class PushNotificationManager
    {
        public static void Notify(string token)
        {
            LogManager.LogMessage("Push notification to " + token, 0);
        }
    }
}
