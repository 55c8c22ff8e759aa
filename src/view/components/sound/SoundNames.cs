namespace view.components.sound
{
	/// <summary>
	/// Sound ids. An id is also the clip's resource name under Sound/ (a clip, or a folder of
	/// variants for the _RANDOM ones); model sounds live with their model under
	/// Models/&lt;id&gt;/Sound/.
	/// </summary>
	public static class SoundNames
	{
		public const string FX_CLICK = "fx_click";
		public const string FX_START_GAME = "fx_start_game";
		public const string FX_ALERT = "fx_alert";
		public const string FX_ZOOM_IN = "fx_zoom_in";
		public const string FX_ZOOM_OUT = "fx_zoom_out";
		public const string FX_SLOT_APPEAR = "fx_slot_appear";
		public const string FX_HOUSE_ACTIVITY_RANDOM = "fx_house_activity";
		public const string FX_BRICK_REWARD_APPEAR_RANDOM = "fx_brick_reward_appear";
		public const string FX_BRICK_REWARD_FLY_RANDOM = "fx_brick_reward_fly";
		public const string FX_BRICK_REWARD_END_RANDOM = "fx_brick_reward_end";
		public const string FX_BRICK_COLLECT_END = "fx_brick_collect_end";
		public const string FX_REWARD_WINDOW = "fx_reward_window";
		public const string FX_NEW_POPUP = "fx_new_popup";
		public const string FX_BLUEPRINT_POPUP = "fx_blueprint_popup";
		public const string FX_BUY_ISLAND = "fx_buy_island";
		public const string FX_COMPLETE_ISLAND = "fx_complete_island";
		public const string FX_ACHIVEMENT_PANEL_IN = "fx_achivement_panel_in";
		public const string FX_ACHIVEMENT_PANEL_ON_IN = "fx_achivement_panel_on_in";
		public const string FX_ACHIVEMENT_PANEL_OUT = "fx_achivement_panel_out";

		// What a model can sound like: picked, starting a trip, smashing an obstacle.
		public static readonly string[] ALL_MODEL_SOUNDS = { "select", "start", "smash" };

		public static string GetIslandMusicName(string islandId)
		{
			return islandId + "_music";
		}

		public static string GetIslandAmbienceName(string islandId)
		{
			return islandId + "_ambience";
		}

		public static string GetModelSoundId(string modelId, string action)
		{
			return modelId + "_" + action;
		}

		public static string[] GetAllModelSoundName(string modelId)
		{
			string[] ids = new string[ALL_MODEL_SOUNDS.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				ids[i] = GetModelSoundId(modelId, ALL_MODEL_SOUNDS[i]);
			}
			return ids;
		}
	}
}
