using UnityEngine;
using view.components.sound;

/// <summary>
/// Scene root of the playable scenes (islands and the model builder).
/// </summary>
public class StandardScene : SceneRoot
{
	public AudioSource PlaySound(string soundId)
	{
		return SoundManager.instance.PlaySound(soundId);
	}
}
