// Stand-in for Unity's serialization rules (which fields Instantiate copies and JsonUtility reads and writes).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
		private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		private static readonly Dictionary<Type, FieldInfo[]> s_CloneFields = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);
		}

		/// <summary>Unity's serialized fields: public or [SerializeField], instance, not [NonSerialized], not readonly/const, of a serializable type. Base class fields first.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out var cached)) return cached;
				var chain = new List<Type>();
				for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
					chain.Insert(0, t);
				var list = new List<FieldInfo>();
				foreach (var t in chain)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
						if (!IsSerializableType(f.FieldType)) continue;
						list.Add(f);
					}
				var arr = list.ToArray();
				s_Fields[type] = arr;
				return arr;
			}
		}

		/// <summary>Fields Instantiate copies: the serialized ones for game types; for the stand-ins' own types (built-in components) every instance field except delegates.</summary>
		internal static FieldInfo[] CloneFields(Type type)
		{
			lock (s_CloneFields)
			{
				if (s_CloneFields.TryGetValue(type, out var cached)) return cached;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				{
					if (t.Assembly != s_EngineAssembly)
					{
						foreach (var f in SerializedFieldsDeclared(t)) list.Add(f);
						continue;
					}
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						list.Add(f);
					}
				}
				var arr = list.ToArray();
				s_CloneFields[type] = arr;
				return arr;
			}
		}

		private static IEnumerable<FieldInfo> SerializedFieldsDeclared(Type t)
		{
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
				if (!IsSerializableType(f.FieldType)) continue;
				yield return f;
			}
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableElement(t.GetGenericArguments()[0]);
			return IsSerializableElement(t);
		}

		private static bool IsSerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == s_EngineAssembly && t.IsValueType) return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static object NewInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateInstance(t);
			var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) return ctor.Invoke(null);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
