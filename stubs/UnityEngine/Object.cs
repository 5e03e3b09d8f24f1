// Stand-in for UnityEngine.Object: identity, names, Unity's "destroyed equals null", Instantiate, Destroy, Find*.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextId;

		internal readonly int m_InstanceID;
		internal bool m_Destroyed;
		internal bool m_PendingDestroy;
		private string m_Name = "";

		public Object()
		{
			m_InstanceID = ++s_nextId;
		}

		public string name
		{
			get { return GetNameInternal(); }
			set { SetNameInternal(value); }
		}

		internal virtual string GetNameInternal() { return m_Name; }
		internal virtual void SetNameInternal(string value) { m_Name = value ?? ""; }

		public int GetInstanceID() { return m_InstanceID; }


		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
		public override int GetHashCode() { return m_InstanceID; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

		internal Object ShallowCloneAsset()
		{
			var copy = (Object)MemberwiseClone();
			copy.RenewIdentity();
			return copy;
		}

		private void RenewIdentity()
		{
			// MemberwiseClone copies the readonly id; give the copy its own.
			typeof(Object).GetField(nameof(m_InstanceID), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(this, ++s_nextId);
			m_Destroyed = false;
			m_PendingDestroy = false;
		}

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, false, default, default, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, true, false, default, default, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, true, worldPositionStays, default, default, false);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, false, position, rotation, true);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, true, false, position, rotation, true);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, false, default, default, false);
		}

		// ---- Destroy ----
		public static void Destroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed || obj.m_PendingDestroy)
				return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
				return;
			}
			obj.m_PendingDestroy = true;
			Engine.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// One scene, never unloaded: nothing to do.
		}

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var o in Engine.FindActive(typeof(T)))
				return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in Engine.FindActive(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in Engine.FindActive(type))
				return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var o in Engine.FindActive(type))
				list.Add(o);
			Type elem = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			var arr = (Object[])Array.CreateInstance(elem, list.Count);
			for (int i = 0; i < list.Count; i++)
				arr[i] = list[i];
			return arr;
		}
	}
}
