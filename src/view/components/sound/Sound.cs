/*
 * Holds one sound entry: its id, clip, group, priority, volume and the AudioSource playing it.
 */
using UnityEngine;

namespace view.components.sound
{
	public class Sound
	{
		public Sound(string id, AudioClip audioClip, string group, int priority)
		{
			this.id = id;
			this.audioClip = audioClip;
			this.group = group;
			this.priority = priority;

			// Volume starts at full; audioSource stays null until a caller assigns one.
			volume = 1f;
		}

		public string id
		{
			get;
			set;
		}

		public AudioClip audioClip
		{
			get;
			set;
		}

		public string group
		{
			get;
			set;
		}

		public int priority
		{
			get;
			set;
		}

		public float volume
		{
			get;
			set;
		}

		public AudioSource audioSource
		{
			get;
			set;
		}
	}
}
