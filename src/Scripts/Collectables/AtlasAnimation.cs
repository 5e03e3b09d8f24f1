using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A named sprite animation: the names of the frames inside a character's SpriteAtlas
/// and how many frames play per second (played by AtlasAnimator).
/// The animations ship as Data/AtlasAnimations.json and are loaded once, on first use.
/// </summary>
public class AtlasAnimation : ScriptableObject
{
	public const string DataFile = "AtlasAnimations.json";

	[SerializeField]
	private string[] frames = new string[0];
	[SerializeField]
	private float frameRate = 8f;

	public string[] Frames { get { return frames; } }
	public float FrameRate { get { return frameRate; } }

	// The shipped data: { "Animations": [ { "Name": "FrontMove", "FrameRate": 8, "Frames": [ "front1", ... ] }, ... ] }
	[Serializable]
	private class AnimationData
	{
		public string Name = null;
		public float FrameRate = 8f;
		public string[] Frames = null;
	}

	[Serializable]
	private class AnimationList
	{
		public AnimationData[] Animations = null;
	}

	private static Dictionary<string, AtlasAnimation> _animations;

	/// <summary>
	/// The animation with this name (e.g. "FrontMove"), or null when there is none.
	/// </summary>
	public static AtlasAnimation GetAnimation(string name)
	{
		if (name == null)
		{
			return null;
		}

		if (_animations == null)
		{
			Load();
		}

		AtlasAnimation animation;
		if (!_animations.TryGetValue(name, out animation))
		{
			Debug.LogError("AtlasAnimation: no animation named " + name);
			_animations[name] = null;
			return null;
		}

		// Destroyed along with the scene (e.g. by an engine reset): load the data again
		if (animation == null && !ReferenceEquals(animation, null))
		{
			Load();
			_animations.TryGetValue(name, out animation);
		}
		return animation;
	}

	private static string DataPath
	{
		get { return Path.Combine(AppContext.BaseDirectory, "Data", DataFile); }
	}

	private static void Load()
	{
		_animations = new Dictionary<string, AtlasAnimation>();

		AnimationList list = null;
		try
		{
			list = JsonUtility.FromJson<AnimationList>(File.ReadAllText(DataPath));
		}
		catch (Exception e)
		{
			Debug.LogError("AtlasAnimation: could not read " + DataPath + ": " + e.Message);
		}

		if (list == null || list.Animations == null)
		{
			return;
		}

		foreach (var data in list.Animations)
		{
			if (data == null || string.IsNullOrEmpty(data.Name) || data.Frames == null || data.Frames.Length == 0)
			{
				continue;
			}

			var animation = CreateInstance<AtlasAnimation>();
			animation.name = data.Name;
			animation.frames = data.Frames;
			animation.frameRate = data.FrameRate;
			_animations[data.Name] = animation;
		}
	}
}
