using System.Collections.Generic;
using UnityEngine;

namespace DALTETEC.Core
{
	/// <summary>
	/// Plays sources only while sounds are on and the music source only while music is on.
	/// </summary>
	public class SoundsManager
	{
		private static SoundsManager instance;

		public static SoundsManager Instance
		{
			get
			{
				if (instance == null)
					instance = new SoundsManager();
				return instance;
			}
		}

		public AudioClip musicClip;

		private AudioSource musicSource;
		private List<AudioSource> played = new List<AudioSource>();
		private bool soundsActive = true;
		private bool musicActive = true;

		// Turning sounds off stops the sources started here that are still playing.
		public bool SoundsActive
		{
			get { return soundsActive; }
			set
			{
				soundsActive = value;
				if (!value)
				{
					foreach (AudioSource source in played)
						if (source != null)
							source.Stop();
					played.Clear();
				}
			}
		}

		// Turning music off stops the music source; turning it on plays musicClip on it again.
		public bool MusicActive
		{
			get { return musicActive; }
			set
			{
				musicActive = value;
				if (musicSource == null)
					return;
				if (!value)
					musicSource.Stop();
				else if (musicClip != null && !musicSource.isPlaying)
				{
					musicSource.clip = musicClip;
					musicSource.Play();
				}
			}
		}

		public void PlaySource(AudioSource source)
		{
			if (!soundsActive)
				return;
			played.RemoveAll(s => s == null || !s.isPlaying);
			source.Play();
			if (!played.Contains(source))
				played.Add(source);
		}

		public void StopSource(AudioSource source)
		{
			source.Stop();
			played.Remove(source);
		}

		public void PlayMusicSource(AudioSource source)
		{
			musicSource = source;
			if (musicActive)
				source.Play();
		}

		// The music stays stopped until the next PlayMusicSource.
		public void StopMusicSource()
		{
			if (musicSource != null)
				musicSource.Stop();
			musicSource = null;
		}
	}
}
