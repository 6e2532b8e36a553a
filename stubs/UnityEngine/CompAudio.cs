// Stand-in for the Unity engine: AudioClip, AudioSource, Animator, ParticleSystem, written from the game's callers; no sound or drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	// Plays nothing; keeps the play state against Time.time so isPlaying ends with the clip.
	public class AudioSource : Behaviour
	{
		public static event Action<AudioSource, AudioClip> Started;
		public AudioClip clip;
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop, mute, playOnAwake = true;
		internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }
		bool playing, paused;
		float startT, offset;

		float Elapsed => paused ? offset : offset + (Time.time - startT) * Mathf.Abs(pitch);

		public bool isPlaying => playing && !paused && clip != null && isActiveAndEnabled && (loop || Elapsed < clip.length);

		public float time
		{
			get
			{
				if (!playing || clip == null) return offset;
				float e = Elapsed;
				if (loop) return clip.length > 0 ? e % clip.length : 0;
				return e < clip.length ? e : 0;
			}
			set { offset = value; startT = Time.time; }
		}

		public void Play()
		{
			if (playing) offset = 0; // playing again (or after the end) starts over; else from time
			playing = true; paused = false; startT = Time.time;
			Started?.Invoke(this, clip);
		}

		public void Stop() { playing = paused = false; offset = 0; }
		public void Pause() { if (isPlaying) { offset = Elapsed; paused = true; } }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { Started?.Invoke(this, clip); }
	}

	// Keeps the parameters it is given; the host reads them. A trigger sends its animation events.
	public class Animator : Behaviour
	{
		public float speed = 1;
		public string lastTrigger;
		public Dictionary<string, object> parameters = new Dictionary<string, object>();

		/// <summary>A trigger's animation events: the method names the scene gives, sent to this object when it is set.</summary>
		public Dictionary<string, string[]> events = new Dictionary<string, string[]>();

		public void SetTrigger(string name)
		{
			lastTrigger = name; parameters[name] = true;
			if (events.TryGetValue(name, out var methods)) foreach (var m in methods) SendMessage(m);
		}
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
		internal override void OnCloned() { parameters = new Dictionary<string, object>(parameters); }
	}

	// Emits nothing; a system plays (on waking when playOnAwake) and stops after duration unless it loops.
	public class ParticleSystem : Component
	{
		public float duration = 5;
		public bool loop = true, playOnAwake = true;
		enum State { Stopped, Playing, Paused }
		State state;
		float startT, pausedAt;

		internal override void EngineAwake() { if (playOnAwake) Play(false); }

		void Check() { if (state == State.Playing && !loop && Time.time - startT >= duration) state = State.Stopped; }

		public bool isPlaying { get { Check(); return state == State.Playing; } }
		public bool isPaused { get { Check(); return state == State.Paused; } }
		public bool isStopped { get { Check(); return state == State.Stopped; } }

		IEnumerable<ParticleSystem> All(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

		public void Play(bool withChildren = true)
		{
			foreach (var ps in All(withChildren))
			{
				ps.Check();
				if (ps.state == State.Paused) ps.startT += Time.time - ps.pausedAt;
				else if (ps.state != State.Playing) ps.startT = Time.time;
				ps.state = State.Playing;
			}
		}

		public void Stop(bool withChildren = true) { foreach (var ps in All(withChildren)) ps.state = State.Stopped; }
		public void Pause(bool withChildren = true)
		{
			foreach (var ps in All(withChildren)) { ps.Check(); if (ps.state == State.Playing) { ps.state = State.Paused; ps.pausedAt = Time.time; } }
		}
		public void Clear(bool withChildren = true) { }
		internal override void OnCloned() { state = State.Stopped; }
	}
}
