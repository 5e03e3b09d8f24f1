// The host's scene: what a Unity scene file and its prefabs would hold, built in code (helpers and area order).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly GameAssembly = typeof(GameManager).Assembly;
		static readonly Type[] BlankAssets = { typeof(AudioClip), typeof(Material), typeof(Mesh), typeof(Sprite), typeof(Texture2D) };

		readonly List<GameObject> made = new List<GameObject>();
		readonly List<GameObject> prefabs = new List<GameObject>();
		readonly Dictionary<Type, Component> shared = new Dictionary<Type, Component>();

		public void Build()
		{
			BuildManagers();
			BuildMenus();
			BuildLevel();
			BuildEnemies();
			BuildOverworld();
			BuildCharacters();
			BuildRewards();
			BuildSettings();
			BuildShop();
			BuildMetrics();
			BuildBackButtons();
			AutoFill();
		}

		partial void BuildManagers();
		partial void BuildMenus();
		partial void BuildLevel();
		partial void BuildEnemies();
		partial void BuildOverworld();
		partial void BuildCharacters();
		partial void BuildRewards();
		partial void BuildSettings();
		partial void BuildShop();
		partial void BuildMetrics();

		// ---- helpers ----

		public GameObject Obj(string name, Transform parent = null)
		{
			var go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent, false);
			made.Add(go);
			return go;
		}

		public T Add<T>(GameObject go) where T : Component
		{
			var c = go.AddComponent<T>();
			if (!shared.ContainsKey(typeof(T)) && !InPrefab(go.transform))
				shared[typeof(T)] = c;
			return c;
		}

		// The scene's one instance of T (the first one added), or null.
		public T Get<T>() where T : Component
		{
			Component c;
			return shared.TryGetValue(typeof(T), out c) && c != null ? (T)c : null;
		}

		// A scene object made so far, by name (the last one of that name), or null.
		public GameObject Find(string name)
		{
			for (int i = made.Count - 1; i >= 0; i--)
				if (made[i] != null && made[i].name == name)
					return made[i];
			return null;
		}

		// Sets a field (public or private, declared on the type or a base class) as the scene file would.
		public void Set(object component, string field, object value)
		{
			var f = FindField(component.GetType(), field);
			if (f == null)
				throw new MissingFieldException(component.GetType().Name, field);
			f.SetValue(component, Convert(value, f.FieldType));
		}

		public tk2dUIItem Button(string name, Transform parent, Action onClick)
		{
			var go = Obj(name, parent);
			Add<Collider>(go);
			var item = Add<tk2dUIItem>(go);
			if (onClick != null)
				item.OnClick += onClick;
			return item;
		}

		// A button inside a prefab: the click goes to target.method on the clone (a scene file's message target).
		public tk2dUIItem Button(string name, Transform parent, Component target, string method)
		{
			var item = Button(name, parent, null);
			var wire = Add<ButtonTarget>(item.gameObject);
			wire.target = target;
			wire.method = method;
			return item;
		}

		public tk2dTextMesh Text(string name, Transform parent, string text = "")
		{
			var mesh = Add<tk2dTextMesh>(Obj(name, parent));
			mesh.text = text;
			return mesh;
		}

		public tk2dSprite Sprite(string name, Transform parent, string sprite)
		{
			var s = Add<tk2dSprite>(Obj(name, parent));
			s.SetSprite(sprite);
			return s;
		}

		// A prefab root: filled in like scene objects, then taken out of the scene at the end of Build.
		public GameObject Prefab(string name)
		{
			var go = Obj(name);
			prefabs.Add(go);
			return go;
		}

		// A prefab under a Resources path.
		public GameObject Resource(string path, GameObject prefab)
		{
			Resources.Register(path, prefab);
			return prefab;
		}

		bool InPrefab(Transform t)
		{
			while (t.parent != null)
				t = t.parent;
			return prefabs.Contains(t.gameObject);
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				var f = t.GetField(name, InstanceFields);
				if (f != null)
					return f;
			}
			return null;
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (value is IEnumerable items && !(value is string))
			{
				if (type.IsArray)
				{
					var list = items.Cast<object>().ToList();
					var array = Array.CreateInstance(type.GetElementType(), list.Count);
					for (int i = 0; i < list.Count; i++)
						array.SetValue(Convert(list[i], type.GetElementType()), i);
					return array;
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					var list = (IList)Activator.CreateInstance(type);
					foreach (var item in items)
						list.Add(Convert(item, type.GetGenericArguments()[0]));
					return list;
				}
			}
			if (value is GameObject go && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			if (value is Component c)
			{
				if (type == typeof(GameObject))
					return c.gameObject;
				if (typeof(Component).IsAssignableFrom(type))
					return c.GetComponent(type);
			}
			return value;
		}

		// ---- AutoFill: blank placeholders for every serialized reference the areas left empty ----

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t.Assembly == GameAssembly; t = t.BaseType)
				foreach (var f in t.GetFields(InstanceFields))
					if (IsSerialized(f))
						yield return f;
		}

		void AutoFill()
		{
			foreach (var go in made.ToList())
			{
				if (go == null)
					continue;
				foreach (var c in go.GetComponents<Component>())
					Fill(c, 0);
			}
			foreach (var prefab in prefabs)
				Engine.MakePrefab(prefab);
		}

		void Fill(Component c, int depth)
		{
			if (c == null || c.GetType().Assembly != GameAssembly)
				return;
			bool inPrefab = InPrefab(c.transform);
			foreach (var f in SerializedFields(c.GetType()))
			{
				var type = f.FieldType;
				var current = f.GetValue(c);
				if (current is UnityEngine.Object o ? o != null : current != null)
					continue;
				object value = null;
				// A field named as a prefab gets a blank prefab, else a child object of the component's.
				bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name.IndexOf("perfab", StringComparison.OrdinalIgnoreCase) >= 0;
				Func<GameObject> blank = () => prefab ? Prefab(f.Name) : Obj(f.Name, c.transform);
				if (type == typeof(GameObject))
					value = blank();
				else if (type == typeof(Transform))
					value = blank().transform;
				else if (typeof(Component).IsAssignableFrom(type))
				{
					if (type.IsAbstract)
						continue;
					var own = c.GetComponent(type);
					var existing = inPrefab || prefab ? null : SceneInstances(type);
					if (own != null && own != c && !prefab)
						value = own;
					else if (existing != null && existing.Count == 1 && type.Assembly == GameAssembly)
						value = existing[0];
					else
					{
						var holder = blank();
						if (type == typeof(tk2dSpriteAnimator))
							holder.AddComponent<tk2dSprite>();  // a tk2d animator plays on a sprite
						var added = holder.AddComponent(type);
						value = added;
						if (depth < 3)
							Fill(added, depth + 1);
					}
				}
				else if (BlankAssets.Any(a => a.IsAssignableFrom(type)) && !type.IsAbstract)
					value = BlankAsset(type, f.Name);
				else if (!typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsClass && !type.IsArray
					&& !typeof(Delegate).IsAssignableFrom(type) && type != typeof(string)
					&& type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType
					&& type.GetConstructor(Type.EmptyTypes) != null)
					value = Activator.CreateInstance(type);  // Unity makes [Serializable] class fields
				if (value != null)
					f.SetValue(c, value);
			}
		}

		List<Component> SceneInstances(Type type)
		{
			var found = new List<Component>();
			foreach (var go in made)
				if (go != null && !InPrefab(go.transform))
					foreach (var c in go.GetComponents(type))
						found.Add(c);
			return found;
		}

		static object BlankAsset(Type type, string name)
		{
			try
			{
				var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			catch (MissingMethodException)
			{
				return null;
			}
		}
	}

	// Host side of a prefab's button: on the clone, the click calls the named method on the target (re-pointed to the clone).
	public class ButtonTarget : MonoBehaviour
	{
		public Component target;
		public string method;

		void Awake()
		{
			var item = GetComponent<tk2dUIItem>();
			item.OnClick += () =>
			{
				if (target != null)
					target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(target, null);
			};
		}
	}

	// servers.json in the data folder: the addresses of the replacement servers the host runs, read by the game.
	static class ServerSettings
	{
		public static void Write(string path, string key, string value)
		{
			Newtonsoft.Json.Linq.JObject settings = null;
			try
			{
				if (System.IO.File.Exists(path))
					settings = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(path));
			}
			catch (Exception)
			{
			}
			settings = settings ?? new Newtonsoft.Json.Linq.JObject();
			settings[key] = value;
			System.IO.File.WriteAllText(path, settings.ToString());
		}
	}
}
