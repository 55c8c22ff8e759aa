using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using model.vo;
using view.components.sound;

namespace view.sound
{
	/// <summary>
	/// Plays, changes and stops sounds on the kept SoundManager for the "StartSound",
	/// "ChangeSound" and "StopSound" notifications (body: SoundVO).
	/// </summary>
	public class SoundMediator : Mediator
	{
		public new const string NAME = "SoundMediator";

		public SoundMediator(object viewComponent) : base(NAME, viewComponent)
		{
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> interests = new List<string>();
			interests.Add("StartSound");
			interests.Add("ChangeSound");
			interests.Add("StopSound");
			return interests;
		}

		public override void HandleNotification(INotification note)
		{
			SoundVO sound = note.Body as SoundVO;
			SoundManager soundManager = GetSoundManager();
			switch (note.Name)
			{
				case "StartSound":
					soundManager.StartSound(sound.id, sound.loop, sound.volume, sound.fadeTime, sound.groupId);
					break;

				// A group id changes the whole group (the scene mediators duck music and
				// ambience), otherwise the one sound.
				case "ChangeSound":
					if (!string.IsNullOrEmpty(sound.groupId))
					{
						soundManager.SetGroupVolume(sound.groupId, sound.volume, sound.fadeTime);
					}
					else
					{
						soundManager.SetSoundVolume(sound.id, sound.volume, sound.fadeTime);
					}
					break;

				case "StopSound":
					if (!string.IsNullOrEmpty(sound.groupId))
					{
						soundManager.StopSounds(sound.groupId);
					}
					else
					{
						soundManager.StopSound(sound.id, sound.fadeTime);
					}
					break;
			}
		}

		private SoundManager GetSoundManager()
		{
			return (ViewComponent as GameObject).GetComponent<SoundManager>();
		}

		public override void OnRemove()
		{
			ViewComponent = null;
		}
	}
}
