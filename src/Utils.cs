using System;

public static class Utils
{
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static double GetSecondsSinceEpoch()
	{
		return (DateTime.UtcNow - EPOCH).TotalSeconds;
	}

	/// <summary>
	/// The same string gives the same hash in every run; null gives 0. Different strings may
	/// collide.
	/// </summary>
	public static int StringToHash(string s)
	{
		int hash = 0;
		if (s != null)
		{
			for (int i = 0; i < s.Length; ++i)
			{
				hash = hash * 31 + s[i];
			}
		}
		return hash;
	}

	/// <summary>
	/// Fisher-Yates: every order is equally likely.
	/// </summary>
	public static void ShuffleArray<T>(ref T[] array)
	{
		for (int i = array.Length - 1; i > 0; --i)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}
	}
}
