using UnityEngine;

/// <summary>
/// Base of a MonoBehaviour that exists once in the scene.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			return _instance != null ? _instance : (_instance = FindObjectOfType<T>());
		}
	}
}
