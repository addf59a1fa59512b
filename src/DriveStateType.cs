/// <summary>
/// The first four values must stay in the order of Car.PlayStats.DriveStat, which indexes by them.
/// TOTAL means no state: no change, no debug override.
/// </summary>
public enum DriveStateType
{
	COAST,
	LEFT,
	RIGHT,
	TURBO,
	TOTAL
}
