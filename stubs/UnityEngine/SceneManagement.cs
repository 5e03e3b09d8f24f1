// Stand-in for UnityEngine.SceneManagement: the host builds one scene, which is always the active one.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public struct Scene
	{
		private readonly bool m_Valid;
		private readonly int m_BuildIndex;
		private readonly string m_Name;
		private readonly string m_Path;

		internal Scene(int buildIndex, string name, string path)
		{
			m_Valid = true;
			m_BuildIndex = buildIndex;
			m_Name = name;
			m_Path = path;
		}

		public bool IsValid() { return m_Valid; }
		public int buildIndex => m_Valid ? m_BuildIndex : -1;
		public string name => m_Name;
		public string path => m_Path;
		public bool isLoaded => m_Valid;
	}

	public static class SceneManager
	{
		private static readonly Scene s_Main = new Scene(0, "Main", "Assets/Scenes/Main.unity");

#pragma warning disable 67 // one scene, loaded by the host before any script runs: never raised
		public static event UnityAction<Scene, Scene> activeSceneChanged;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
#pragma warning restore 67

		public static int sceneCount => 1;

		public static Scene GetActiveScene() { return s_Main; }

		public static Scene GetSceneAt(int index)
		{
			if (index != 0) throw new System.ArgumentException("Invalid scene index " + index);
			return s_Main;
		}
	}
}
