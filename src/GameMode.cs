/// <summary>
/// Picks an event's control in StartDailyEvent: CHALLENGE runs the challenge control, anything else
/// endless.
/// </summary>
public enum GameMode
{
	CHALLENGE,
	ENDLESS
}
