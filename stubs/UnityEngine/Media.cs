// Stand-in for the game engine (written from the game's callers): animation clocks, audio sources
// that play for their clip's length, particle systems, renderers and materials that hold values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationState
	{
		public string name;
		public float speed = 1, time;
		// Clip length in seconds: 1 unless the scene sets it.
		public float length = 1;
		internal bool playing;
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}

	// Named clips (unknown names become blank 1-second clips). A playing clip's time advances by the
	// scaled frame time * speed and keeps going past its end.
	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return State(name); } }
		AnimationState State(string name)
		{
			foreach (AnimationState s in states) if (s.name == name) return s;
			AnimationState n = new AnimationState { name = name };
			states.Add(n);
			return n;
		}

		// Without a name: the first clip the animation knows.
		public bool Play() { return states.Count > 0 && Play(states[0].name); }
		// Stops (and rewinds) the others; starts the clip from 0 unless it is already playing.
		public bool Play(string name)
		{
			AnimationState s = State(name);
			foreach (AnimationState o in states) if (o != s) { o.playing = false; o.time = 0; }
			if (!s.playing) { s.playing = true; s.time = 0; }
			return true;
		}
		public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }
		public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = State(name); s.playing = false; s.time = 0; }
		public void Rewind(string name) { State(name).time = 0; }
		public void Sample() { }
		public bool IsPlaying(string name) { foreach (AnimationState s in states) if (s.name == name) return s.playing; return false; }
		public bool isPlaying { get { return states.Exists(s => s.playing); } }

		internal void Advance(float dt)
		{
			foreach (AnimationState s in states) if (s.playing) s.time += dt * s.speed;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; private set; }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

	// Plays for the clip's length in real (unscaled) time, or until stopped when looping.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		public float minDistance = 1, maxDistance = 500;
		public AudioVelocityUpdateMode velocityUpdateMode;
		bool playing;
		double startedAt;

		public void Play() { playing = true; startedAt = Time.realD; }
		public void Stop() { playing = false; }
		public bool isPlaying { get { return playing && clip != null && (loop || Time.realD - startedAt < clip.length - 1e-6); } }
		internal override void OnWake() { if (playOnAwake && on && clip != null) Play(); }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { }
		public bool isPlaying { get { return playing; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		Material mat;
		public Material material
		{
			get { if (mat == null) mat = new Material(); return mat; }
			set { mat = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Matrix4x4> matrices = new Dictionary<string, Matrix4x4>();

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
			if (propertyName == "_Color") color = value;
		}
		public void SetMatrix(string propertyName, Matrix4x4 value) { matrices[propertyName] = value; }
	}
}
