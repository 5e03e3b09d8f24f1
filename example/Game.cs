// The host: one run of the game (scene load, frame loop, commands), driven by Program or by tests in-process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ShortFusedHost
{
	public class Game
	{
		public string DataDir { get; }

		// True once the game quit (the quit command, or Application.Quit from the game).
		public bool Exited { get; private set; }

		public Game(string dataDir)
		{
			DataDir = Path.GetFullPath(dataDir);
		}

		public void Start()
		{
			Directory.CreateDirectory(DataDir);
			Application.persistentDataPath = DataDir;
			GameStatics.Restore();
			Engine.Reset();
			Application.persistentDataPath = DataDir;
			Engine.BeginLoad();
			new SceneBuilder().Build();
			Engine.EndLoad();
			Engine.Frame();
			Exited = false;
		}

		public string Run(params string[] lines)
		{
			var output = new System.Text.StringBuilder();
			foreach (var line in lines)
			{
				if (Exited)
					break;
				output.Append(Execute(line));
			}
			return output.ToString();
		}

		// Runs one command line; returns what it printed (the game's own stdout lines included).
		public string Execute(string line)
		{
			var writer = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(writer);
			try
			{
				Command(line.Trim(), writer);
			}
			finally
			{
				Console.SetOut(stdout);
			}
			return writer.ToString();
		}

		void Command(string line, TextWriter output)
		{
			if (line.Length == 0 || line.StartsWith("#"))
				return;
			var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string argument = parts.Length > 1 ? line.Substring(parts[0].Length).Trim() : null;
			switch (parts[0].ToLowerInvariant())
			{
				case "wait":
					Frames((int)Math.Round(Number(parts, 1) * 60));
					break;
				case "click":
					Click(argument, output);
					break;
				case "swipe":
					Swipe((float)Number(parts, 1), (float)Number(parts, 2));
					break;
				case "key":
					Input.HostKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
					Frames(1);
					break;
				case "show":
					output.Write(Show.Screen());
					break;
				case "metrics":
					output.Write(MetricsServer.Command(argument));
					break;
				case "ntp":
					output.Write(TimeServer.Command(argument));
					break;
				case "pause":
					Engine.SendApplicationPause(true);
					break;
				case "resume":
					Engine.SendApplicationPause(false);
					break;
				case "quit":
					Engine.SendApplicationQuit();
					Exited = true;
					break;
				default:
					output.WriteLine("unknown command: " + line);
					break;
			}
			if (Engine.QuitRequested)
				Exited = true;
		}

		static double Number(string[] parts, int index)
		{
			if (parts.Length <= index)
				throw new ArgumentException("missing number in: " + string.Join(" ", parts));
			return double.Parse(parts[index], CultureInfo.InvariantCulture);
		}

		void Frames(int count)
		{
			for (int i = 0; i < count && !Engine.QuitRequested; i++)
				Engine.Frame();
		}

		// Taps the active, enabled button named NAME (the newest one if several).
		void Click(string name, TextWriter output)
		{
			var item = Engine.SceneObjects
				.Where(go => go != null && go.name == name && Tappable(go))
				.Select(go => go.GetComponent<tk2dUIItem>())
				.LastOrDefault();
			if (item == null)
			{
				output.WriteLine("no button " + name);
				return;
			}
			item.SimulateClick();
			Frames(1);
		}

		// A button takes a tap while its object is active and on screen, its tk2dUIItem enabled and its collider (if any) on, as in tk2d.
		public static bool Tappable(GameObject go)
		{
			var item = go.GetComponent<tk2dUIItem>();
			var collider = go.GetComponent<Collider>();
			return go.activeInHierarchy && item != null && item.enabled && (collider == null || collider.enabled) && Show.OnScreen(go);
		}

		// A drag from the screen centre by (dx, dy) pixels (y up, as Input.mousePosition): down, moves, release.
		void Swipe(float dx, float dy)
		{
			var centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			const int steps = 4;
			for (int i = 0; i <= steps; i++)
			{
				Input.HostMouse(centre + new Vector3(dx, dy, 0f) * i / steps, true);
				Frames(1);
			}
			Input.HostMouse(centre + new Vector3(dx, dy, 0f), false);
			Frames(1);
		}
	}

	// The game's static fields start as a fresh process has them on each Game.Start (snapshot before the first run).
	static class GameStatics
	{
		static List<(FieldInfo field, object value)> initial;

		public static void Restore()
		{
			if (initial == null)
			{
				initial = Snapshot();
				return;
			}
			foreach (var (field, value) in initial)
			{
				try
				{
					field.SetValue(null, Copy(value));
				}
				catch (FieldAccessException)
				{
				}
			}
		}

		static List<(FieldInfo, object)> Snapshot()
		{
			var list = new List<(FieldInfo, object)>();
			// Every static constructor first: one may subscribe to another type's static event (Pathfinding to LevelController's).
			foreach (var type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
				try { RuntimeHelpers.RunClassConstructor(type.TypeHandle); } catch (TypeInitializationException) { }
			foreach (var type in typeof(GameManager).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
					continue;
				try
				{
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				}
				catch (TypeInitializationException)
				{
					continue;
				}
				foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!field.IsInitOnly && !field.IsLiteral)
						list.Add((field, Copy(field.GetValue(null))));
			}
			return list;
		}

		// Value types, strings, delegates and Unity objects as they are; collections and plain objects copied.
		static object Copy(object value)
		{
			if (value == null || value is string || value.GetType().IsValueType || value is Delegate || value is UnityEngine.Object)
				return value;
			if (value is Array array)
				return array.Clone();
			var type = value.GetType();
			var copy = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1
				&& c.GetParameters()[0].ParameterType.IsAssignableFrom(type) && typeof(IEnumerable).IsAssignableFrom(c.GetParameters()[0].ParameterType));
			if (value is IEnumerable && copy != null)
				return copy.Invoke(new[] { value });
			var clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			return clone.Invoke(value, null);
		}
	}
}
