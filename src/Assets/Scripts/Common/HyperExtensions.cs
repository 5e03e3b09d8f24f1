using UnityEngine;

public static class HyperExtensions
{
	/// <summary>
	/// Shuffles the array in place (Fisher-Yates, UnityEngine.Random).
	/// </summary>
	public static void Shuffle<T>(this T[] array)
	{
		if (array == null)
		{
			return;
		}

		for (int i = array.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = array[i];
			array[i] = array[j];
			array[j] = temp;
		}
	}

	/// <summary>
	/// A random element of the array (default when the array is null or empty).
	/// </summary>
	public static T Random<T>(this T[] array)
	{
		if (array == null || array.Length == 0)
		{
			return default(T);
		}

		return array[UnityEngine.Random.Range(0, array.Length)];
	}
}
