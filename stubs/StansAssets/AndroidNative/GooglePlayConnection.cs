// Stand-in for GooglePlayConnection, GPConnectionState and GooglePlayConnectionResult of Stan's
// Assets Android Native (Google Play games sign-in). Sign-in is a service that is not rebuilt: the
// local player is signed in at once.
using System;

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

public class GooglePlayConnectionResult
{
    public GooglePlayConnectionResult(bool isSuccess)
    {
        IsSuccess = isSuccess;
    }

    public bool IsSuccess { get; private set; }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    private static GPConnectionState m_state = GPConnectionState.STATE_DISCONNECTED;

    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public static GPConnectionState state
    {
        get { return m_state; }
    }

    /// <summary>
    /// Signs the local player in and raises ActionConnectionResultReceived with success. Calling
    /// it again while connected raises success again.
    /// </summary>
    public void connect()
    {
        m_state = GPConnectionState.STATE_CONNECTING;
        GooglePlayManager.instance.SignInLocalPlayer();
        m_state = GPConnectionState.STATE_CONNECTED;

        Action<GooglePlayConnectionResult> handler = ActionConnectionResultReceived;
        if (handler != null)
        {
            handler(new GooglePlayConnectionResult(true));
        }
    }
}
