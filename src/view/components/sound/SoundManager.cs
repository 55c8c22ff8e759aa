using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace view.components.sound
{
	/// <summary>
	/// Plays the game's sounds. Clips are kept as Sound records by id (an id may have several
	/// variants, one picked at random each time) and by group ("music", "ambience", "model",
	/// "fx"), and every group has a volume of its own. A clip nobody added is taken on first use
	/// from the sounds loaded with the models, or else from Resources Sound/&lt;id&gt; (a clip, or a
	/// folder of variants). The manager is made on first use and lives across scenes.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		public const string DEFAULT_GROUP = "fx";
		public const string MUSIC_GROUP = "music";
		public const string MODEL_GROUP = "model";
		private const int DEFAULT_PRIORITY = 128;

		private static SoundManager _instance;

		public static SoundManager instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("SoundManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<SoundManager>();
				}
				return _instance;
			}
		}

		// One AudioSource and what it plays.
		private class Channel
		{
			public AudioSource source;
			public string id;
			public string group;
			public float baseVolume;
			public float endTime;
			public IEnumerator pending;
			public IEnumerator fade;
		}

		private Dictionary<string, List<Sound>> sounds = new Dictionary<string, List<Sound>>();
		private Dictionary<string, float> groupVolumes = new Dictionary<string, float>();
		private List<Channel> channels = new List<Channel>();
		private HashSet<string> warned = new HashSet<string>();

		void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Destroy(this);
				return;
			}
			_instance = this;
		}

		void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		public bool HasSound(string id)
		{
			return sounds.ContainsKey(id);
		}

		public void AddSound(string id, AudioClip clip, string group)
		{
			List<Sound> list = new List<Sound>();
			list.Add(new Sound(id, clip, group, DEFAULT_PRIORITY));
			sounds[id] = list;
		}

		public void UnloadSound(string id)
		{
			StopSound(id);
			List<Sound> list;
			if (!sounds.TryGetValue(id, out list))
				return;
			sounds.Remove(id);
			foreach (Channel ch in channels)
			{
				if (ch.id == id)
					ch.source.clip = null;
			}
			foreach (Sound s in list)
			{
				if (s.audioClip != null)
					Resources.UnloadAsset(s.audioClip);
			}
		}

		/// <summary>
		/// Plays the sound once and returns its source (never null, also for a missing clip), so
		/// the caller may still change its volume or pitch.
		/// </summary>
		public AudioSource PlaySound(string id)
		{
			return Begin(id, DEFAULT_GROUP, false, true).source;
		}

		public AudioSource PlaySoundDelayed(string id, float delay)
		{
			Channel ch = Begin(id, DEFAULT_GROUP, false, false);
			ch.pending = PlayLater(ch, delay);
			StartCoroutine(ch.pending);
			return ch.source;
		}

		/// <summary>
		/// Loops the sound until StopSound; a loop of it that already plays goes on.
		/// </summary>
		public AudioSource PlayLoop(string id)
		{
			Channel ch = FindPlaying(id);
			if (ch == null || !ch.source.loop)
				ch = Begin(id, DEFAULT_GROUP, true, true);
			return ch.source;
		}

		/// <summary>
		/// A "StartSound" request: plays the sound at volume, fading in over fadeTime. A looped
		/// sound that already plays only fades to the new volume; a new loop replaces the other
		/// loops of its group (one music, one ambience). group is used for a sound nobody added;
		/// without one a loop counts as music.
		/// </summary>
		public AudioSource StartSound(string id, bool loop, float volume, float fadeTime, string group)
		{
			if (string.IsNullOrEmpty(group))
				group = loop ? MUSIC_GROUP : DEFAULT_GROUP;

			Channel ch = loop ? FindPlaying(id) : null;
			if (ch == null)
			{
				ch = Begin(id, group, loop, true);
				if (fadeTime > 0)
					ch.source.volume = 0;
				if (loop)
				{
					foreach (Channel other in channels)
					{
						if (other != ch && other.group == ch.group && other.source.loop && IsActive(other))
							Fade(other, 0, fadeTime, true);
					}
				}
			}
			ch.baseVolume = volume;
			Fade(ch, EffectiveVolume(ch), fadeTime, false);
			return ch.source;
		}

		/// <summary>
		/// A "StopSound" request: stops every playing copy of the sound, fading out over fadeTime.
		/// </summary>
		public void StopSound(string id, float fadeTime = 0f)
		{
			foreach (Channel ch in channels)
			{
				if (ch.id == id && IsActive(ch))
					Fade(ch, 0, fadeTime, true);
			}
		}

		public void StopSounds(string group)
		{
			foreach (Channel ch in channels)
			{
				if (ch.group == group && IsActive(ch))
					StopChannel(ch);
			}
		}

		/// <summary>
		/// A "ChangeSound" request for a group: its volume, also for what is playing now.
		/// </summary>
		public void SetGroupVolume(string group, float volume, float fadeTime = 0f)
		{
			groupVolumes[group] = volume;
			foreach (Channel ch in channels)
			{
				if (ch.group == group && IsActive(ch))
					Fade(ch, EffectiveVolume(ch), fadeTime, false);
			}
		}

		/// <summary>
		/// A "ChangeSound" request for one sound: its own volume, before the group's.
		/// </summary>
		public void SetSoundVolume(string id, float volume, float fadeTime = 0f)
		{
			List<Sound> list;
			if (sounds.TryGetValue(id, out list))
			{
				foreach (Sound s in list)
					s.volume = volume;
			}
			foreach (Channel ch in channels)
			{
				if (ch.id == id && IsActive(ch))
				{
					ch.baseVolume = volume;
					Fade(ch, EffectiveVolume(ch), fadeTime, false);
				}
			}
		}

		public float GetGroupVolume(string group)
		{
			float v;
			return groupVolumes.TryGetValue(group, out v) ? v : 1f;
		}

		Channel Begin(string id, string group, bool loop, bool play)
		{
			Sound sound = GetSound(id, group);
			Channel ch = GetFreeChannel();
			ch.id = id;
			ch.group = sound != null ? sound.group : group;
			ch.baseVolume = sound != null ? sound.volume : 1f;
			ch.source.clip = sound != null ? sound.audioClip : null;
			ch.source.loop = loop;
			ch.source.pitch = 1f;
			ch.source.volume = EffectiveVolume(ch);
			if (play)
				Play(ch);
			return ch;
		}

		void Play(Channel ch)
		{
			if (ch.source.clip == null)
				return;
			ch.source.Play();
			ch.endTime = Time.time + ch.source.clip.length;
		}

		IEnumerator PlayLater(Channel ch, float delay)
		{
			yield return new WaitForSeconds(delay);
			ch.pending = null;
			Play(ch);
		}

		Sound GetSound(string id, string group)
		{
			List<Sound> list;
			if (!sounds.TryGetValue(id, out list))
			{
				list = LoadSound(id, group);
				if (list == null)
					return null;
			}
			return list[Random.Range(0, list.Count)];
		}

		List<Sound> LoadSound(string id, string group)
		{
			List<Sound> list = new List<Sound>();
			if (utils.ModelResources.Instance.HasSound(id))
			{
				// Loaded with its model (Models/<id>/Sound/).
				list.Add(new Sound(id, utils.ModelResources.Instance.GetSound(id), MODEL_GROUP, DEFAULT_PRIORITY));
			}
			else
			{
				AudioClip clip = Resources.Load<AudioClip>("Sound/" + id);
				if (clip != null)
				{
					list.Add(new Sound(id, clip, group, DEFAULT_PRIORITY));
				}
				else
				{
					foreach (Object o in Resources.LoadAll("Sound/" + id, typeof(AudioClip)))
						list.Add(new Sound(id, o as AudioClip, group, DEFAULT_PRIORITY));
				}
			}

			if (list.Count == 0)
			{
				// Looked for again next time (its model may load meanwhile), but warned once.
				if (warned.Add(id))
					Debug.LogWarning("SoundManager: no sound " + id);
				return null;
			}
			sounds[id] = list;
			return list;
		}

		Channel GetFreeChannel()
		{
			foreach (Channel ch in channels)
			{
				if (ch.pending == null && (!ch.source.isPlaying || (!ch.source.loop && Time.time >= ch.endTime)))
				{
					StopChannel(ch);
					return ch;
				}
			}
			Channel created = new Channel();
			created.source = gameObject.AddComponent<AudioSource>();
			channels.Add(created);
			return created;
		}

		Channel FindPlaying(string id)
		{
			foreach (Channel ch in channels)
			{
				if (ch.id == id && IsActive(ch))
					return ch;
			}
			return null;
		}

		bool IsActive(Channel ch)
		{
			return ch.id != null && (ch.pending != null || ch.source.isPlaying);
		}

		float EffectiveVolume(Channel ch)
		{
			return ch.baseVolume * GetGroupVolume(ch.group);
		}

		void Fade(Channel ch, float to, float time, bool stopAtEnd)
		{
			if (ch.fade != null)
			{
				StopCoroutine(ch.fade);
				ch.fade = null;
			}
			if (time <= 0 || !gameObject.activeInHierarchy)
			{
				ch.source.volume = to;
				if (stopAtEnd)
					StopChannel(ch);
				return;
			}
			ch.fade = FadeVolume(ch, to, time, stopAtEnd);
			StartCoroutine(ch.fade);
		}

		IEnumerator FadeVolume(Channel ch, float to, float time, bool stopAtEnd)
		{
			float from = ch.source.volume;
			float t = 0;
			while (t < time)
			{
				t += Time.deltaTime;
				ch.source.volume = Mathf.Lerp(from, to, t / time);
				yield return null;
			}
			ch.fade = null;
			ch.source.volume = to;
			if (stopAtEnd)
				StopChannel(ch);
		}

		void StopChannel(Channel ch)
		{
			if (ch.fade != null)
				StopCoroutine(ch.fade);
			if (ch.pending != null)
				StopCoroutine(ch.pending);
			ch.fade = null;
			ch.pending = null;
			ch.source.Stop();
			ch.id = null;
			ch.group = null;
		}
	}
}
