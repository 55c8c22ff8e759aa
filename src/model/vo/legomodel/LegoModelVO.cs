using System.Collections.Generic;
using UnityEngine;

namespace model.vo.legomodel
{
	/// <summary>
	/// Everything needed to show or build one model: its data and the assets it uses, taken from
	/// the ModelResources cache. Lookups of assets it lacks give null.
	/// </summary>
	public class LegoModelVO
	{
		private Dictionary<string, GameObject> bricks = new Dictionary<string, GameObject>();
		private Dictionary<string, Material> materials = new Dictionary<string, Material>();
		private Dictionary<string, Texture2D> decorations = new Dictionary<string, Texture2D>();
		private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();

		public LegoModelVO(string id)
		{
			this.id = id;
		}

		public string id { get; private set; }

		public GameObject prebuildModel { get; set; }

		public GameObject prebuildModelLow { get; set; }

		public GameObject prebuildEffect { get; set; }

		public DataWrapper.ModelLxfData modelLxfData { get; set; }

		public ModelBuildData modelBuildData { get; set; }

		public ModelGameData modelGameData { get; set; }

		public void AddBrick(string designId, GameObject brick)
		{
			bricks[designId] = brick;
		}

		public bool HasBrick(string designId)
		{
			return bricks.ContainsKey(designId);
		}

		public GameObject GetBrick(string designId)
		{
			GameObject brick;
			return bricks.TryGetValue(designId, out brick) ? brick : null;
		}

		public void AddMaterial(string id, Material material)
		{
			materials[id] = material;
		}

		/// <summary>
		/// An unknown id falls back to "HotPink", so a missing colour is easy to spot; null if
		/// that is missing too.
		/// </summary>
		public Material GetMaterial(string id)
		{
			Material material;
			if (materials.TryGetValue(id, out material))
			{
				return material;
			}
			return materials.TryGetValue("HotPink", out material) ? material : null;
		}

		public void AddDecoration(string id, Texture2D decoration)
		{
			decorations[id] = decoration;
		}

		public bool HasDecoration(string id)
		{
			return decorations.ContainsKey(id);
		}

		public Texture2D GetDecoration(string id)
		{
			Texture2D decoration;
			return decorations.TryGetValue(id, out decoration) ? decoration : null;
		}

		public void AddSound(string soundId, AudioClip clip)
		{
			sounds[soundId] = clip;
		}

		/// <summary>
		/// The sound id of this model for an action such as "select".
		/// </summary>
		public string GetSoundId(string soundName)
		{
			return view.components.sound.SoundNames.GetModelSoundId(id, soundName);
		}
	}
}
