// Stand-in for Unity's built-in components and assets (renderers, camera, collider, audio, particles, materials, textures): they keep state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// ---------------------------------------------------------------- assets
	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public Material() { }
		public Material(string name) { this.name = name; }

		public Material(Material source)
		{
			name = source.name;
			foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
			foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
			foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string property, Color value) { m_Colors[property] = value; }
		public Color GetColor(string property) { return m_Colors.TryGetValue(property, out var c) ? c : Color.white; }
		public void SetTexture(string property, Texture value) { m_Textures[property] = value; }
		public Texture GetTexture(string property) { return m_Textures.TryGetValue(property, out var t) ? t : null; }
		public void SetFloat(string property, float value) { m_Floats[property] = value; }
		public float GetFloat(string property) { return m_Floats.TryGetValue(property, out var f) ? f : 0f; }
	}

	public class Mesh : Object
	{
		public Mesh() { }
		public Mesh(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Sprite() { }
		public Sprite(string name) { this.name = name; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }
		public bool IsCreated() { return m_Created; }
		private bool m_Created;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public bool Create() { m_Created = true; return true; }
		public void Release() { m_Created = false; }
	}

	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { return m_Colors.TryGetValue(name, out var c) ? c : default(Color); }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out var t) ? t : null; }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var f) ? f : 0f; }
		public void Clear() { m_Colors.Clear(); m_Textures.Clear(); m_Floats.Clear(); }
		public bool isEmpty => m_Colors.Count == 0 && m_Textures.Count == 0 && m_Floats.Count == 0;

		internal void CopyTo(MaterialPropertyBlock other)
		{
			other.Clear();
			foreach (var kv in m_Colors) other.m_Colors[kv.Key] = kv.Value;
			foreach (var kv in m_Textures) other.m_Textures[kv.Key] = kv.Value;
			foreach (var kv in m_Floats) other.m_Floats[kv.Key] = kv.Value;
		}
	}

	// ---------------------------------------------------------------- renderers
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool isVisible => enabled && m_GameObject != null && m_GameObject.activeInHierarchy;

		private MaterialPropertyBlock m_Block;

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null) { m_Block = null; return; }
			if (m_Block == null) m_Block = new MaterialPropertyBlock();
			properties.CopyTo(m_Block);
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			if (m_Block != null) m_Block.CopyTo(dest);
			else dest.Clear();
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	// ---------------------------------------------------------------- camera
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60f;
		public float aspect { get; set; } = (float)Screen.width / Screen.height;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public RenderTexture targetTexture { get; set; }
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;

		public static Camera main
		{
			get
			{
				foreach (var o in Engine.FindActive(typeof(Camera)))
				{
					var c = (Camera)o;
					if (c.enabled) return c;
				}
				return null;
			}
		}
	}

	// ---------------------------------------------------------------- physics
	public class Collider : Component
	{
		/// <summary>Trigger distance: two colliders meet when their world positions are within radiusA + radiusB.</summary>
		public float radius = 0.4f;

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; } = true;
	}

	// ---------------------------------------------------------------- audio
	public class AudioClip : Object
	{
		public AudioClip() { }
		public AudioClip(string name) { this.name = name; }

		/// <summary>Length in seconds (host may set; 1 s by default).</summary>
		public float length { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		/// <summary>Clip names passed to PlayClipAtPoint, in order.</summary>
		public static readonly List<string> PlayedAtPoint = new List<string>();

		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		/// <summary>Clips passed to PlayOneShot, in order (name of each).</summary>
		public readonly List<string> OneShots = new List<string>();

		private bool m_Playing;
		private bool m_Paused;
		private double m_PlayedSeconds;
		private double m_ResumedAt;

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || clip == null) return false;
				if (loop) return true;
				double played = m_PlayedSeconds + (Time.s_Unscaled - m_ResumedAt) * Math.Abs(pitch);
				return played < clip.length;
			}
		}

		public void Play()
		{
			if (clip == null) return;
			m_Playing = true;
			m_Paused = false;
			m_PlayedSeconds = 0;
			m_ResumedAt = Time.s_Unscaled;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_PlayedSeconds += (Time.s_Unscaled - m_ResumedAt) * Math.Abs(pitch);
			m_Paused = true;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_ResumedAt = Time.s_Unscaled;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) OneShots.Add(clip.name);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip != null) PlayedAtPoint.Add(clip.name);
		}

		internal override void EngineEnabled()
		{
			if (playOnAwake && clip != null && !m_Playing) Play();
		}

		internal override void EngineDisabled()
		{
			Stop();
		}
	}

	// ---------------------------------------------------------------- particles
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }
			public Color32 startColor { get; set; }
		}

		public struct MinMaxGradient
		{
			public Color colorMin;
			public Color colorMax;
			public Color color { get { return colorMax; } set { colorMin = value; colorMax = value; } }

			public MinMaxGradient(Color color) { colorMin = color; colorMax = color; }
			public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		// A copy that reads and writes through to its system, like Unity's module structs.
		public struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system) { m_System = system; }

			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
			public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = Math.Max(0, value); } }
			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public float startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
			public bool useUnscaledTime { get { return m_System.m_Unscaled; } set { m_System.m_Unscaled = value; } }
		}

		[SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		[SerializeField] private int m_MaxParticles = 1000;
		[SerializeField] private float m_Duration = 1f;
		[SerializeField] private bool m_Loop;
		[SerializeField] private float m_StartLifetime = 1f;
		[SerializeField] private bool m_PlayOnAwake = true;
		[SerializeField] private bool m_Unscaled;
		/// <summary>Particles made by each Play (capped by maxParticles).</summary>
		public int emitCount = 10;

		private bool m_Playing;
		private double m_PlayStart;
		private Particle[] m_Particles = new Particle[0];

		public MainModule main => new MainModule(this);

		private double Now => m_Unscaled ? Time.s_Unscaled : Time.s_Time;
		private double Elapsed => Now - m_PlayStart;

		public bool isPlaying => m_Playing && (m_Loop || Elapsed < m_Duration + m_StartLifetime);
		public bool isStopped => !isPlaying;
		public bool isEmitting => m_Playing && (m_Loop || Elapsed < m_Duration);
		public int particleCount => ParticlesAlive() ? Math.Min(m_Particles.Length, m_MaxParticles) : 0;

		private bool ParticlesAlive()
		{
			return m_Particles.Length > 0 && (m_Loop && m_Playing || Elapsed < m_Duration + m_StartLifetime);
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_PlayStart = Now;
			int n = Math.Min(emitCount, m_MaxParticles);
			var p = transform != null ? transform.position : Vector3.zero;
			m_Particles = new Particle[n];
			for (int i = 0; i < n; i++)
				m_Particles[i] = new Particle { position = p, remainingLifetime = m_StartLifetime, startLifetime = m_StartLifetime, startColor = m_StartColor.colorMax };
			if (withChildren) ForChildren(ps => ps.Play(false));
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			m_Particles = new Particle[0];
			if (withChildren) ForChildren(ps => ps.Stop(false));
		}

		public void Pause() { m_Playing = false; }
		public void Clear() { m_Particles = new Particle[0]; }

		public void Emit(int count)
		{
			var list = new List<Particle>(m_Particles);
			var p = transform != null ? transform.position : Vector3.zero;
			for (int i = 0; i < count && list.Count < m_MaxParticles; i++)
				list.Add(new Particle { position = p, remainingLifetime = m_StartLifetime, startLifetime = m_StartLifetime, startColor = m_StartColor.colorMax });
			m_Particles = list.ToArray();
			if (!m_Playing) { m_PlayStart = Now; }
		}

		public bool IsAlive() { return IsAlive(true); }

		public bool IsAlive(bool withChildren)
		{
			if (isPlaying || ParticlesAlive()) return true;
			if (withChildren)
			{
				bool alive = false;
				ForChildren(ps => alive |= ps.IsAlive(false));
				return alive;
			}
			return false;
		}

		public int GetParticles(Particle[] particles)
		{
			if (particles == null) return 0;
			int n = Math.Min(particleCount, particles.Length);
			Array.Copy(m_Particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			size = Math.Max(0, Math.Min(size, Math.Min(particles?.Length ?? 0, m_MaxParticles)));
			var copy = new Particle[size];
			if (size > 0) Array.Copy(particles, copy, size);
			m_Particles = copy;
		}

		private void ForChildren(Action<ParticleSystem> action)
		{
			if (m_GameObject == null) return;
			foreach (var ps in m_GameObject.GetComponentsInChildren<ParticleSystem>(true))
				if (!ReferenceEquals(ps, this)) action(ps);
		}

		internal override void EngineAwake()
		{
			if (m_PlayOnAwake) Play(false);
		}
	}
}
