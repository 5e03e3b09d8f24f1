// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject: the scripting base classes.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject s_Constructing;

		internal GameObject m_GameObject;
		internal bool m_Awoken;
		internal bool m_EnabledSent;
		internal bool m_Started;

		public Component()
		{
			m_GameObject = s_Constructing;
		}

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;

		internal override string GetNameInternal() { return m_GameObject != null ? m_GameObject.name : base.GetNameInternal(); }
		internal override void SetNameInternal(string value)
		{
			if (m_GameObject != null) m_GameObject.name = value;
			else base.SetNameInternal(value);
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(false); }

		// Engine hooks for built-in components (the game's scripts use messages instead).
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnabled() { }
		internal virtual void EngineDisabled() { }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.OnEnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;
	}

	public partial class MonoBehaviour : Behaviour
	{
		// Coroutines: see Coroutines.cs.
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Engine.SendScriptableObjectMessage(so, "Awake");
			Engine.SendScriptableObjectMessage(so, "OnEnable");
			return so;
		}
	}
}
