/// <summary>
/// Plays a Master Audio sound group by name; an empty name plays nothing.
/// </summary>
public static class SoundManager
{
	public static void PlaySound(string soundGroup)
	{
		if (!string.IsNullOrEmpty(soundGroup))
		{
			MasterAudio.PlaySound(soundGroup);
		}
	}
}
