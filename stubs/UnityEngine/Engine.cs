// Stand-in for the Unity engine's player loop (host-facing): scene load, frames, messages, destroy, triggers, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static readonly List<Collider> s_Colliders = new List<Collider>();
		private static List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		private static List<Component> s_LoadCreated = new List<Component>();
		private static List<Object> s_PendingDestroy = new List<Object>();
		private static HashSet<long> s_Touching = new HashSet<long>();
		private static bool s_Loading;
		private static int s_Suppress;
		private static bool s_InFrame;

		/// <summary>Length of one frame in seconds (1/60).</summary>
		public static float FrameTime { get; set; } = 1f / 60f;

		/// <summary>Exceptions thrown by game messages and coroutines (printed to stderr, then carried on, like Unity).</summary>
		public static int ExceptionCount { get; private set; }
		public static Exception LastException { get; private set; }

		/// <summary>Set by Application.Quit().</summary>
		public static bool QuitRequested { get; internal set; }

		public static bool IsLoading => s_Loading;

		internal static bool Deferring => s_Loading || s_Suppress > 0;

		/// <summary>Every live scene GameObject (not prefabs), in creation order.</summary>
		public static IEnumerable<GameObject> SceneObjects
		{
			get
			{
				foreach (var go in s_GameObjects.ToArray())
					if (IsInScene(go)) yield return go;
			}
		}

		internal static bool IsInScene(GameObject go)
		{
			if (ReferenceEquals(go, null) || go.m_Destroyed) return false;
			for (var t = go.transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.m_IsPrefab) return false;
			return true;
		}

		// ------------------------------------------------------------------ load
		public static void BeginLoad()
		{
			s_Loading = true;
		}

		public static void EndLoad()
		{
			s_Loading = false;
			var list = s_LoadCreated;
			s_LoadCreated = new List<Component>();
			foreach (var c in list)
			{
				if (c.m_Destroyed || c.m_GameObject == null) continue;
				if (c.m_GameObject.activeInHierarchy)
					ActivateComponent(c);
			}
		}

		public static void MakePrefab(GameObject go)
		{
			if (ReferenceEquals(go, null)) return;
			var t = go.transform;
			if (t.m_Parent != null)
			{
				t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
			}
			var all = new List<GameObject>();
			CollectHierarchy(go, all);
			foreach (var g in all)
			{
				g.m_IsPrefab = true;
				foreach (var c in g.m_Components)
				{
					c.m_EnabledSent = false;
					if (c is MonoBehaviour mb) StopCoroutinesOf(mb);
				}
			}
		}

		internal static bool IsPrefab(GameObject go)
		{
			for (var t = go.transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.m_IsPrefab) return true;
			return false;
		}

		// ------------------------------------------------------------------ creation
		internal static void RegisterGameObject(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static Component CreateComponentInstance(GameObject go, Type type)
		{
			var prev = Component.s_Constructing;
			Component.s_Constructing = go;
			try
			{
				var c = (Component)Activator.CreateInstance(type, true);
				c.m_GameObject = go;
				return c;
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e);
				return null;
			}
			finally
			{
				Component.s_Constructing = prev;
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("Cannot add component of abstract type " + type.Name);
				return null;
			}
			if (type == typeof(Transform))
				return go.transform;
			if (ReferenceEquals(go, null) || go.m_Destroyed)
				return null;

			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && go.GetComponent(rt) == null)
						AddComponent(go, rt);

			var c = CreateComponentInstance(go, type);
			if (c == null) return null;
			go.m_Components.Add(c);
			RegisterComponent(c);
			if (!Deferring && go.activeInHierarchy)
				ActivateComponent(c);
			return c;
		}

		internal static void RegisterComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				s_Behaviours.Add(mb);
				s_PendingStart.Add(mb);
			}
			if (c is Collider col)
				s_Colliders.Add(col);
			if (s_Loading)
				s_LoadCreated.Add(c);
		}

		internal static void BeginSuppress() { s_Suppress++; }
		internal static void EndSuppress() { s_Suppress--; }

		// ------------------------------------------------------------------ activation
		internal static void ActivateComponent(Component c)
		{
			if (c.m_Destroyed || c.m_GameObject == null) return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				try { c.EngineAwake(); } catch (Exception e) { ReportException(e); }
				if (c is MonoBehaviour) Send(c, "Awake");
				if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
			}
			if (c is Behaviour b && b.m_Enabled && !c.m_EnabledSent && c.m_GameObject.activeInHierarchy)
			{
				c.m_EnabledSent = true;
				try { c.EngineEnabled(); } catch (Exception e) { ReportException(e); }
				if (c is MonoBehaviour) Send(c, "OnEnable");
			}
		}

		internal static void DeactivateComponent(Component c)
		{
			if (c.m_EnabledSent)
			{
				c.m_EnabledSent = false;
				try { c.EngineDisabled(); } catch (Exception e) { ReportException(e); }
				if (c is MonoBehaviour) Send(c, "OnDisable");
			}
			if (c is MonoBehaviour mb)
				StopCoroutinesOf(mb);
		}

		internal static void ActivateHierarchy(GameObject go)
		{
			if (Deferring || !go.activeInHierarchy) return;
			foreach (var c in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				ActivateComponent(c);
			}
			foreach (var child in go.transform.m_Children.ToArray())
				if (child.m_GameObject.activeInHierarchy)
					ActivateHierarchy(child.m_GameObject);
		}

		internal static void DeactivateHierarchy(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
				DeactivateComponent(c);
			foreach (var child in go.transform.m_Children.ToArray())
				DeactivateHierarchy(child.m_GameObject);
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (b.m_Destroyed || b.m_GameObject == null) return;
			if (b.m_Enabled)
			{
				if (!Deferring && b.m_GameObject.activeInHierarchy)
					ActivateComponent(b);
			}
			else if (b.m_EnabledSent)
			{
				b.m_EnabledSent = false;
				try { b.EngineDisabled(); } catch (Exception e) { ReportException(e); }
				if (b is MonoBehaviour) Send(b, "OnDisable");
			}
		}

		// ------------------------------------------------------------------ messages
		private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
		private static readonly object[] s_NoArgs = new object[0];

		internal static MethodInfo FindMessage(Type type, string message)
		{
			lock (s_Messages)
			{
				if (s_Messages.TryGetValue((type, message), out var cached))
					return cached;
				MethodInfo found = null;
				Type argType = MessageArgType(message);
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				{
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != message || m.IsGenericMethodDefinition || m.IsAbstract) continue;
						var ps = m.GetParameters();
						if (argType == null ? ps.Length != 0 : ps.Length != 1 || !ps[0].ParameterType.IsAssignableFrom(argType)) continue;
						found = m;
						break;
					}
					if (found != null) break;
				}
				s_Messages[(type, message)] = found;
				return found;
			}
		}

		private static Type MessageArgType(string message)
		{
			switch (message)
			{
				case "OnTriggerEnter": return typeof(Collider);
				case "OnApplicationPause": return typeof(bool);
				default: return null;
			}
		}

		internal static bool HasMessage(object target, string message)
		{
			return FindMessage(target.GetType(), message) != null;
		}

		internal static object Send(object target, string message, object arg = null)
		{
			var m = FindMessage(target.GetType(), message);
			if (m == null) return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? s_NoArgs : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void SendScriptableObjectMessage(ScriptableObject so, string message)
		{
			Send(so, message);
		}

		internal static void ReportException(Exception e)
		{
			ExceptionCount++;
			LastException = e;
			Console.Error.WriteLine("[exception] " + e);
		}

		// ------------------------------------------------------------------ frame loop
		public static void Frame()
		{
			if (s_InFrame)
				throw new InvalidOperationException("Engine.Frame() called from inside a frame");
			s_InFrame = true;
			try
			{
				Time.Advance(FrameTime);
				Input.BeginFrame();
				RunStarts();
				RunUpdates("Update");
				RunCoroutines();
				RunUpdates("LateUpdate");
				CheckTriggers();
				ProcessDestroys();
				Input.EndFrame();
				Compact();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		/// <summary>Runs frames for the given seconds at 60 frames per second (stops early if the game quit).</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++)
				Frame();
		}

		private static void RunStarts()
		{
			var list = s_PendingStart;
			s_PendingStart = new List<MonoBehaviour>();
			foreach (var mb in list)
			{
				if (mb.m_Destroyed || mb.m_Started || mb.m_GameObject == null) continue;
				if (IsPrefab(mb.m_GameObject)) { s_PendingStart.Add(mb); continue; }
				if (!mb.m_Awoken || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy)
				{
					s_PendingStart.Add(mb);
					continue;
				}
				mb.m_Started = true;
				var r = Send(mb, "Start");
				if (r is IEnumerator routine && !mb.m_Destroyed)
					mb.StartCoroutine(routine);
			}
		}

		private static void RunUpdates(string message)
		{
			foreach (var mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
					continue;
				if (FindMessage(mb.GetType(), message) == null)
					continue;
				Send(mb, message);
			}
		}

		private static void Compact()
		{
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
		}

		// ------------------------------------------------------------------ triggers
		private static void CheckTriggers()
		{
			var live = new List<Collider>();
			foreach (var c in s_Colliders)
				if (!c.m_Destroyed && c.enabled && c.m_GameObject != null && c.m_GameObject.activeInHierarchy && !s_PendingDestroy.Contains(c.m_GameObject))
					live.Add(c);  // an object being destroyed this frame is out of the next physics step
			var pos = new Vector3[live.Count];
			for (int i = 0; i < live.Count; i++)
				pos[i] = live[i].transform.position;

			var now = new HashSet<long>();
			var entered = new List<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					var a = live[i];
					var b = live[j];
					if (ReferenceEquals(a.m_GameObject, b.m_GameObject)) continue;
					float r = a.radius + b.radius;
					if (Vector3.SqrMagnitude(pos[i] - pos[j]) > r * r) continue;
					int ia = a.m_InstanceID, ib = b.m_InstanceID;
					long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
					now.Add(key);
					if (!s_Touching.Contains(key))
						entered.Add((a, b));
				}
			}
			s_Touching = now;
			foreach (var (a, b) in entered)
			{
				SendTrigger(a.m_GameObject, b);
				SendTrigger(b.m_GameObject, a);
			}
		}

		private static void SendTrigger(GameObject go, Collider other)
		{
			if (go.m_Destroyed) return;
			foreach (var c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken)
					Send(mb, "OnTriggerEnter", other);
		}

		// ------------------------------------------------------------------ destroy
		internal static void QueueDestroy(Object obj)
		{
			s_PendingDestroy.Add(obj);
		}

		private static void ProcessDestroys()
		{
			for (int guard = 0; s_PendingDestroy.Count > 0 && guard < 100; guard++)
			{
				var list = s_PendingDestroy;
				s_PendingDestroy = new List<Object>();
				foreach (var o in list)
					if (!o.m_Destroyed)
						DestroyNow(o);
			}
		}

		private static void CollectHierarchy(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (var child in go.transform.m_Children)
				CollectHierarchy(child.m_GameObject, into);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				CollectHierarchy(go, all);
				foreach (var g in all)
					foreach (var c in g.m_Components.ToArray())
						if (c.m_EnabledSent)
						{
							c.m_EnabledSent = false;
							try { c.EngineDisabled(); } catch (Exception e) { ReportException(e); }
							if (c is MonoBehaviour) Send(c, "OnDisable");
						}
				foreach (var g in all)
					foreach (var c in g.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
							Send(mb, "OnDestroy");
				foreach (var g in all)
				{
					foreach (var c in g.m_Components)
					{
						if (c is MonoBehaviour mb) StopCoroutinesOf(mb);
						c.m_Destroyed = true;
					}
					g.m_Destroyed = true;
				}
				var t = go.transform;
				if (t.m_Parent != null)
				{
					t.m_Parent.m_Children.Remove(t);
					t.m_Parent = null;
				}
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) return;
				if (comp.m_EnabledSent)
				{
					comp.m_EnabledSent = false;
					try { comp.EngineDisabled(); } catch (Exception e) { ReportException(e); }
					if (comp is MonoBehaviour) Send(comp, "OnDisable");
				}
				if (comp is MonoBehaviour mb)
				{
					if (mb.m_Awoken) Send(mb, "OnDestroy");
					StopCoroutinesOf(mb);
				}
				comp.m_Destroyed = true;
				comp.m_GameObject?.m_Components.Remove(comp);
			}
			else
			{
				if (obj is ScriptableObject so) Send(so, "OnDestroy");
				obj.m_Destroyed = true;
			}
		}

		// ------------------------------------------------------------------ find
		internal static IEnumerable<Object> FindActive(Type type)
		{
			bool wantGo = type.IsAssignableFrom(typeof(GameObject)) && type != typeof(Object);
			foreach (var go in s_GameObjects.ToArray())
			{
				if (!IsInScene(go) || !go.activeInHierarchy) continue;
				if (wantGo) { yield return go; continue; }
				foreach (var c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		// ------------------------------------------------------------------ application messages
		public static void SendApplicationPause(bool paused)
		{
			foreach (var mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy)
					Send(mb, "OnApplicationPause", paused);
		}

		public static void SendApplicationQuit()
		{
			foreach (var mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy)
					Send(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ------------------------------------------------------------------ reset
		/// <summary>Destroys every object (OnDisable/OnDestroy sent), clears the registries, time, input and frame-loop state; reloads PlayerPrefs.</summary>
		public static void Reset()
		{
			s_Loading = false;
			s_Suppress = 0;
			foreach (var go in s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || go.transform.m_Parent != null) continue;
				if (IsPrefab(go))
				{
					var all = new List<GameObject>();
					CollectHierarchy(go, all);
					foreach (var g in all)
					{
						foreach (var c in g.m_Components) c.m_Destroyed = true;
						g.m_Destroyed = true;
					}
					continue;
				}
				DestroyNow(go);
			}
			// Anything made by OnDestroy handlers goes too, without messages.
			foreach (var go in s_GameObjects)
			{
				foreach (var c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Colliders.Clear();
			s_PendingStart = new List<MonoBehaviour>();
			s_LoadCreated = new List<Component>();
			s_PendingDestroy = new List<Object>();
			s_Touching = new HashSet<long>();
			ResetCoroutines();
			s_InFrame = false;
			QuitRequested = false;
			ExceptionCount = 0;
			LastException = null;
			Time.ResetTime();
			Input.ResetInput();
			Resources.Clear();
			Application.OpenedUrls.Clear();
			AudioSource.PlayedAtPoint.Clear();
			UnityEngine.Analytics.Analytics.Calls.Clear();
			PlayerPrefs.Reload();
		}
	}
}
