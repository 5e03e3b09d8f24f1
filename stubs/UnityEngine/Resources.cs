// Stand-in for UnityEngine.Resources: assets the host registers under a path, returned by Load.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
		public float progress => 1f;
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		/// <summary>Host side: make asset loadable under path (a GameObject is treated as a prefab).</summary>
		public static void Register(string path, Object asset)
		{
			s_Assets[path] = asset;
		}

		internal static void Clear() { s_Assets.Clear(); }

		internal static bool TryGet(string path, out Object asset) { return s_Assets.TryGetValue(path, out asset); }

		public static Object Load(string path)
		{
			return s_Assets.TryGetValue(path, out var o) && o ? o : null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Convert(Load(path), systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Convert(Load(path), typeof(T));
		}

		private static Object Convert(Object o, Type type)
		{
			if (o == null) return null;
			if (type.IsInstanceOfType(o)) return o;
			if (o is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
				return go.GetComponent(type);
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}
