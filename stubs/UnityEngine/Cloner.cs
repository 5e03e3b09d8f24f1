// Stand-in for Unity's Instantiate: clones a whole hierarchy with its components, copies serialized fields, re-points inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool hasParent, bool worldPositionStays, Vector3 position, Quaternion rotation, bool hasPose)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");

			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
				return CloneAsset(original);

			var map = new Dictionary<Object, Object>();
			GameObject root;
			Engine.BeginSuppress();
			try
			{
				root = CloneHierarchy(sourceGo, map, true);
				foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
					if (pair.Key is Component sc && !(sc is Transform))
						CopyFields(sc, (Component)pair.Value, map);

				var src = sourceGo.transform;
				var rt = root.transform;
				if (hasPose)
				{
					rt.m_LocalPosition = position;
					rt.m_LocalRotation = rotation;
				}
				else
				{
					rt.m_LocalPosition = src.position;
					rt.m_LocalRotation = src.rotation;
				}
				rt.m_LocalScale = src.m_LocalScale;
				if (hasParent && !ReferenceEquals(parent, null))
				{
					if (hasPose)
						rt.SetParent(parent, true);
					else if (worldPositionStays)
						rt.SetParent(parent, true);
					else
					{
						rt.m_LocalPosition = src.m_LocalPosition;
						rt.m_LocalRotation = src.m_LocalRotation;
						rt.SetParent(parent, false);
					}
				}
			}
			finally
			{
				Engine.EndSuppress();
			}

			Engine.ActivateHierarchy(root);
			return map[original];
		}

		private static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map, bool isRoot)
		{
			var go = new GameObject(isRoot ? src.name + "(Clone)" : src.name);
			map[src] = go;
			map[src.transform] = go.transform;
			go.m_ActiveSelf = isRoot && Engine.IsPrefab(src) ? true : src.m_ActiveSelf;
			go.layer = src.layer;
			var t = go.transform;
			t.m_LocalPosition = src.transform.m_LocalPosition;
			t.m_LocalRotation = src.transform.m_LocalRotation;
			t.m_LocalScale = src.transform.m_LocalScale;

			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var clone = Engine.CreateComponentInstance(go, c.GetType());
				if (clone == null) continue;
				go.m_Components.Add(clone);
				map[c] = clone;
			}
			foreach (var child in src.transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				var cg = CloneHierarchy(child.m_GameObject, map, false);
				cg.transform.m_Parent = t;
				t.m_Children.Add(cg.transform);
			}
			// Registered after the hierarchy is whole, so the load list sees parents first.
			foreach (var c in go.m_Components)
				if (!(c is Transform)) Engine.RegisterComponent(c);
			return go;
		}

		private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb && dst is Behaviour db)
				db.m_Enabled = sb.m_Enabled;
			foreach (var f in Serialization.CloneFields(src.GetType()))
			{
				try
				{
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
				}
				catch (Exception e) when (e is ArgumentException || e is FieldAccessException || e is TargetException)
				{
					Debug.LogWarning("Instantiate: field " + f.DeclaringType.Name + "." + f.Name + " not copied: " + e.Message);
				}
			}
		}

		internal static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object uo)
				return map != null && map.TryGetValue(uo, out var mapped) ? mapped : uo;
			var t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
			if (depth > 10) return value;
			if (value is Array arr)
			{
				var et = t.GetElementType();
				var copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
					copy.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.GetGenericArguments()[0];
				var src = (IList)value;
				var copy = (IList)Activator.CreateInstance(t, src.Count);
				foreach (var item in src)
					copy.Add(CopyValue(item, et, map, depth + 1));
				return copy;
			}
			if (typeof(Delegate).IsAssignableFrom(t)) return value;
			bool engineType = t.Assembly == typeof(Object).Assembly;
			if (t.IsValueType)
			{
				// Structs: copy their fields too, so arrays and references inside get the same treatment.
				object boxed = value;
				object result = Activator.CreateInstance(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(result, CopyValue(f.GetValue(boxed), f.FieldType, map, depth + 1));
				return result;
			}
			if (!engineType && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
			{
				object result = Serialization.NewInstance(t);
				foreach (var f in Serialization.SerializedFields(t))
					f.SetValue(result, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
				return result;
			}
			return value; // anything else is shared, as a reference
		}

		private static Object CloneAsset(Object original)
		{
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				copy.name = so.name + "(Clone)";
				foreach (var f in Serialization.SerializedFields(so.GetType()))
					f.SetValue(copy, CopyValue(f.GetValue(so), f.FieldType, null, 0));
				Engine.Send(copy, "Awake");
				Engine.Send(copy, "OnEnable");
				return copy;
			}
			if (original is Material mat)
				return new Material(mat) { name = mat.name + "(Clone)" };
			var clone = original.ShallowCloneAsset();
			clone.name = original.name + "(Clone)";
			return clone;
		}
	}
}
