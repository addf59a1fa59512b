// Stand-in for IOSNotificationController of Stan's Assets iOS Native (local and push
// notifications). Nothing is sent; permission requests are counted.
public class IOSNotificationController : SA_Singleton<IOSNotificationController>
{
    private static int m_permissionRequests;

    /// <summary>
    /// How many times the game asked for notification permission.
    /// </summary>
    public static int PermissionRequests
    {
        get { return m_permissionRequests; }
    }

    // Spelling as the scripts use it.
    public void RequestNotificationPermitions()
    {
        m_permissionRequests++;
    }
}
