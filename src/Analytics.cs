/*
 * Builds colon-separated event ids from game results, unlocks and ad impressions and passes each
 * one, with a value, to GA.API.Design.NewEvent; purchases go to GA.API.Business.NewEvent instead.
 * Every id is assembled in one shared static StringBuilder, so the only state kept between calls
 * is the submit timer. SubmitPoint calls GA_Queue.ForceSubmit at most once per 30 seconds of
 * Time.time.
 */
using System.Text;
using UnityEngine;

public class Analytics
{
    /// <summary>
    /// Prefixes joined to ids with ':', e.g. session:&lt;id&gt;:attempt.
    /// </summary>
    public const string SESSION = "session";
    public const string ATTEMPT = "attempt";
    public const string UNLOCK = "unlock";

    public const string DAILY_EVENT = "dailyEvent";
    public const string AD_SHOWN = "adShown";

    public const string SOCIAL_OPENED_SHARE = "share:dialog";

    public const string SOCIAL_CLICKED_SHARE_VID = "share:vid";
    public const string SOCIAL_CLICKED_SHARE_IMAGE = "share:image";

    public const string NEWS_OPENED = "news:open";
    public const string NEWS_CLICKED = "news:clicked";

    public const string CURRENCY = "dollar";
    public const string CAR = "car";

	/// <summary>
	/// Indexed by (int)stars, so a star rating must cast to 0 to 3; an int value of 2 gives the
	/// suffix star2.
	/// </summary>
	static string[] SUCCESS = new string[] {"star0","star1","star2","star3"};
    /// <summary>
    /// Starting at 0 means SubmitPoint forces nothing until Time.time passes 30.
    /// </summary>
    static float m_lastSubmitTime = 0;
    static float m_minSubmitInterval = 30;

    /// <summary>
    /// Shared by every id-building method; each clears it before appending, so ids never carry
    /// leftovers from a previous call.
    /// </summary>
    private static StringBuilder m_string = new StringBuilder( 128 );

    public static void RegisterEvent( string id )
    {
        GA.API.Design.NewEvent( id, 1f );
    }

    /// <summary>
    /// Records up to three events: star result (value 1) only if any stars were earned, then the
    /// attempt count, then the attempt count again under the selected car's UI sprite resource.
    /// </summary>
    public static void RegisterEventChallenge( string id, StarRating stars, int attempts )
    {
        // With no stars the star event is skipped; the attempt and car events below are still
        // recorded.
        if( stars > StarRating.NO_STARS )
        {
            m_string.Clear();
            m_string.Append( SESSION );
            m_string.Append( ':' );
            m_string.Append( id );
            m_string.Append( ':' );
            m_string.Append( SUCCESS[(int)stars] );
            GA.API.Design.NewEvent( m_string.ToString(), 1f );
        }

        m_string.Clear();
        m_string.Append( SESSION );
        m_string.Append( ':' );
        m_string.Append( id );
        m_string.Append( ':' );
        m_string.Append( ATTEMPT );
        GA.API.Design.NewEvent( m_string.ToString(), (float)attempts );
		
		m_string.Clear();
        m_string.Append( CAR );
        m_string.Append( ':' );
        // DriftGame.Instance.Player must be set when this runs.
        m_string.Append( DriftGame.Instance.Player.CarDefinition.GetSelectedUISpriteResource());
        GA.API.Design.NewEvent( m_string.ToString(), (float)attempts );
		
    }

    /// <summary>
    /// Unlike the challenge version, the star event is gated on score and carries the score as its
    /// value, so (int)stars must be a valid SUCCESS index whenever score is positive.
    /// </summary>
    public static void RegisterEventArena( string id, StarRating stars, int score, int attempts )
    {
        if( score > 0 )
        {
            m_string.Clear();
            m_string.Append( SESSION );
            m_string.Append( ':' );
            m_string.Append( id );
            m_string.Append( ':' );
            m_string.Append( SUCCESS[(int)stars] );
            GA.API.Design.NewEvent( m_string.ToString(), (float)score );
        }

        m_string.Clear();
        m_string.Append( SESSION );
        m_string.Append( ':' );
        m_string.Append( id );
        m_string.Append( ':' );
        m_string.Append( ATTEMPT );
        GA.API.Design.NewEvent( m_string.ToString(), (float)attempts );
		
		m_string.Clear();
        m_string.Append( CAR );
        m_string.Append( ':' );
        m_string.Append( DriftGame.Instance.Player.CarDefinition.GetSelectedUISpriteResource());
        GA.API.Design.NewEvent( m_string.ToString(), (float)attempts );
    }

    public static void RegisterPurchase( string productId, string currency, float cost )
    {
        // Converts to whole hundredths, truncating: a cost of 1.995 gives 199.
        GA.API.Business.NewEvent( productId, currency, (int)(cost*100) );
    }

    public static void RegisterAdShown( string provider )
    {
        m_string.Clear();
        m_string.Append( AD_SHOWN );
        m_string.Append( ':' );
        m_string.Append( provider );
        GA.API.Design.NewEvent( m_string.ToString(), 1f );
    }

    internal static void RegisterEventUnlock( string unlockId )
    {
        m_string.Clear();
        m_string.Append( UNLOCK );
        m_string.Append( ':' );
        m_string.Append( unlockId );
        GA.API.Design.NewEvent( m_string.ToString(), 1f );
    }

    /// <summary>
    /// E.g. calls at 31 s submit, at 50 s skip (19 ≤ 30), at 62 s submit (31 &gt; 30).
    /// </summary>
    internal static void SubmitPoint()
    {
        // Time.time runs on across level loads, as m_lastSubmitTime does.
        if( (Time.time - m_lastSubmitTime) > m_minSubmitInterval )
        {
            m_lastSubmitTime = Time.time;
            GA_Queue.ForceSubmit();
        }
    }
}
