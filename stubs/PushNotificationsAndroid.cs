// Stand-in for the Android local notifications plug-in: it counts the clears asked of it.
public class PushNotificationsAndroid
{
    public static PushNotificationsAndroid instance = new PushNotificationsAndroid();
    public int clears;

    public void clearLocalNotifications() { clears++; }
}
