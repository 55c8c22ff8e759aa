/*
 * World map panel. Awake finds each island's cloud, path and button widgets by name among its
 * children and hooks up their button releases. SetIslandsUnlocked shows buttons and paths for
 * unlocked islands and clouds for locked ones. ShowMap opens or closes the map through a scale
 * coroutine; opening loads the map atlas texture and closing unloads it. Island clicks close the
 * map and raise OnIslandClicked. The switch and close buttons raise OnShowMapClicked with the
 * opposite of the map's current visibility.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Scripts.Core;
using Scripts.Island;

namespace view.components.gui
{
	public class MapPanel : MonoBehaviour
	{
		public event MainGuiMediator.GuiEventBool OnShowMapClicked;
		public event MainGuiMediator.GuiEventId OnIslandClicked;

		private Dictionary<string, UIWidget> clouds = new Dictionary<string, UIWidget>();
		private Dictionary<string, UIWidget> buttons = new Dictionary<string, UIWidget>();
		private Dictionary<string, UIWidget> paths = new Dictionary<string, UIWidget>();

		[SerializeField]
		private UIWidget map;
		[SerializeField]
		private UIWidget switchButton;
		[SerializeField]
		private UIWidget closeButton;

		private List<string> _unlockedIslands = new List<string>();

		private UIAtlas mapAtlas;
		
		private bool origScaleSet;
		private Vector3 origScale;
		private Transform mapScaleRoot;
		private IEnumerator closeSequence;
		
		public void Awake()
		{
			var mapWidgets = GetComponentsInChildren<UIWidget>();

			foreach (string islandId in SceneNames.ALL_ISLANDS)
			{
				// HomeIsland has only a button, with no cloud or path. First() throws if a widget
				// named after an island is missing.
				if(islandId != "HomeIsland")
				{
					this.clouds.Add(islandId, mapWidgets.Where(w => w.name == (islandId + "_cloud")).First());
					this.paths.Add(islandId, mapWidgets.Where(w => w.name == (islandId + "_path")).First());
				}
				
				this.buttons.Add(islandId, mapWidgets.Where(w => w.name == (islandId + "_button")).First());
				this.buttons[islandId].GetComponent<BuildButton>().OnRelease += new BuildButton.ButtonEvent(this.IslandButtonPressed);
			}

			this.mapAtlas = this.map.GetComponentInChildren<UISprite>().atlas;
			
			this.mapScaleRoot = map.transform;
			
			// Both buttons share HandleOnSwitch, so each of them toggles the map.
			this.switchButton.GetComponent<BuildButton>().OnRelease += new BuildButton.ButtonEvent(this.HandleOnSwitch);
			this.closeButton.GetComponent<BuildButton>().OnRelease += new BuildButton.ButtonEvent(this.HandleOnSwitch);
		}

		public void Start()
		{
			// I have to do that, because at awake other NGUI Widgets are null!
			this.map.gameObject.SetActive(false);
		}

		/// <summary>
		/// Ids not found in the dictionaries are skipped, and islands absent from the argument keep
		/// their current widget state. The unlocked list is rebuilt only from this call.
		/// </summary>
		public void SetIslandsUnlocked(Dictionary<string, bool> islandState)
		{
			this._unlockedIslands.Clear();
			
			foreach (KeyValuePair<string, bool> island in islandState)
			{
				if(this.buttons.ContainsKey(island.Key))
				{
					this.buttons[island.Key].gameObject.SetActive(island.Value);
					if (island.Value) this._unlockedIslands.Add(island.Key);
				}
				
				if(this.clouds.ContainsKey(island.Key))
				{
					this.clouds[island.Key].gameObject.SetActive(!island.Value);
				}
				
				if(this.paths.ContainsKey(island.Key))
				{
					this.paths[island.Key].gameObject.SetActive(island.Value);
				}
			}
			
			this.ShowButtons(true);
		}

		private bool mapPanelLocked;

		public void LockMapPanelInput(bool doLock)
		{
			this.mapPanelLocked = doLock;
		}
		
		public bool IsMapPanelLocked()
		{
			return this.mapPanelLocked;
		}
		
		private void IslandButtonPressed(string id)
		{
			// With the map open, this asks listeners to close it. The map is then hidden at once
			// without the scale animation.
			this.HandleOnSwitch("");
			this.ShowMap(false, false);
			
			if (this.OnIslandClicked != null) this.OnIslandClicked(id);
		}
		
		public void ShowMap(bool value, bool scale = true)
		{
			// Locking only blocks opening; a close still goes through the else branch.
			if(value && !mapPanelLocked)
			{
				// A close still scaling down would hide the map again when it ends.
				if(closeSequence != null)
					StopCoroutine(closeSequence);
				this.map.gameObject.SetActive(value);
				// The atlas is fetched again because a scaled close sets mapAtlas to null.
				this.mapAtlas = this.map.GetComponentInChildren<UISprite>().atlas;
				//Skipping messing with the scale if we're forcibly closing the map (minigames)
				if(scale)
				{
					StartCoroutine(ScaleSequence(true, 1, string.Empty));
				}
			}
			else if (this.map.gameObject.activeSelf)
			{
				if(scale)
				{
					closeSequence = ScaleSequence(false, 0.1f, string.Empty);
					StartCoroutine(closeSequence);
				}
				else
				{
					this.map.gameObject.SetActive(value);
				}
			}
		}
		
		/// <summary>
		/// The original scale is captured only on the first run, so later runs scale from the full
		/// size and not from a half-tweened one. Opening starts at 10% and grows to 100% over 0.36
		/// s. Closing shrinks to 10%, then hides the map and unloads the atlas texture.
		/// </summary>
		private IEnumerator ScaleSequence(bool enableDisable, float destScale, string goToIslandId)
		{
			// Store old
			if(!origScaleSet) 
			{
				origScale = mapScaleRoot.localScale;
				origScaleSet = true;
			}

			if(enableDisable) 
			{
				map.gameObject.SetActive(true);

				mapScaleRoot.localScale = origScale * .1f;
				mapAtlas.spriteMaterial.mainTexture = Resources.Load("Images/MapAtlas", typeof(Texture2D)) as Texture2D;
			}
			
			iTween.ScaleTo(mapScaleRoot.gameObject, iTween.Hash("scale", origScale * destScale, "time", 0.36f, "ease", enableDisable ? iTween.EaseType.easeInSine : iTween.EaseType.easeOutSine));
			yield return new WaitForSeconds(0.36f);
			
			if(!enableDisable) 
			{
				map.gameObject.SetActive(enableDisable);
				// Unloading the texture and clearing the reference frees it while the map is
				// closed; the next open loads it again.
				Resources.UnloadAsset(mapAtlas.spriteMaterial.mainTexture);
				mapAtlas.spriteMaterial.mainTexture = null;
				mapAtlas = null;
			}
			if(goToIslandId != string.Empty && this.OnIslandClicked != null) this.OnIslandClicked(goToIslandId);
		}
		
		public void ShowButtons(bool value)
		{
			// With exactly one unlocked island the switch button stays hidden. With none, or with
			// two or more, it follows value.
			switchButton.gameObject.SetActive(this.GetNumOpenIslands() == 1 ? false : value);
			closeButton.gameObject.SetActive(value);
		}
		
		private int GetNumOpenIslands()
		{
			return this._unlockedIslands.Count();
		}
		
		private void HandleOnSwitch(string id) 
		{
			if(this.OnShowMapClicked != null) this.OnShowMapClicked(!this.mapVisible);
		}

		/// <summary>
		/// Uses activeInHierarchy, so this is also false while a parent is inactive.
		/// </summary>
		public bool mapVisible
		{
			get { return this.map.gameObject.activeInHierarchy; }
		}
	}
}
