/*
 * Converts a heading in degrees to a unit direction vector, with 0 pointing along +x and positive
 * angles turning toward +y.
 */
using UnityEngine;

public static class UtilAngles
{
	public const float RAD_TO_DEG	= 57.2957795130824f;
	public const float DEG_TO_RAD	= 0.0174532924467099f;
	
	public static Vector2 AngleVector(float angleDegrees)
	{
		angleDegrees *= DEG_TO_RAD;
		
		return new Vector2(Mathf.Cos(angleDegrees), Mathf.Sin(angleDegrees));	
	}
}
