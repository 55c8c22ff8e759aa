/*
 * Shows achievement notifications one at a time by sliding a holder widget in, holding it, and
 * sliding it out with iTween. An achievement that arrives while another is on screen, or while the
 * panel's GameObject is inactive, is appended to a list. The tween completion callbacks chain
 * OnAnimIn and then OnAnimOut, and OnAnimOut clears the shown flag and starts the oldest queued
 * item. Every display path relies on Awake having found the label, the holder and the icons by
 * child name first. The gui and AchivementPanel3D classes have empty bodies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using model.vo;

namespace Scripts.Core.view.components
{
	public class gui {
	}
}

namespace view.components.gui
{
	public class AchivementPanel : MonoBehaviour {
		private UILabel label;
		private UIWidget achivementHolder;
		private List<UIWidget> icons = new List<UIWidget> ();

		private UIWidget icon_3in1;
		private UIWidget icon_bricks;
		private UIWidget icon_buildings;
		private UIWidget icon_vehicles;
		private UIWidget icon_creatures;
		private UIWidget icon_microbuilds;

		private List<AchivementVO> achivements = new List<AchivementVO> ();

		private bool isShown;

		// Use this for initialization
		public void Awake () {
			label = GetComponentInChildren<UILabel> ();
			var children = GetComponentsInChildren<UIWidget> ();
			// First() throws InvalidOperationException when no child widget has the name, so each
			// named child must exist under the panel.
			achivementHolder = children.Where (g => g.name=="AchivementHolder").First();

			icon_3in1 = children.Where (g => g.name=="3in1").First();
			icons.Add(icon_3in1);
					
			icon_bricks = children.Where (g => g.name=="bricks").First();
			icons.Add(icon_bricks);
			
			icon_buildings = children.Where (g => g.name=="buildings").First();
			icons.Add(icon_buildings);
			
			icon_vehicles = children.Where (g => g.name=="vehicles").First();
			icons.Add(icon_vehicles);
			
			icon_creatures = children.Where (g => g.name=="creatures").First();
			icons.Add(icon_creatures);

			icon_microbuilds = children.Where (g => g.name=="microbuilds").First();
			icons.Add(icon_microbuilds);
			
		}

		/// <summary>
		/// A true result means items are waiting, for example ones queued while the panel was
		/// inactive.
		/// </summary>
		public bool HasAchivementQue(){
			return this.achivements.Count > 0;
		}
		
		private void HideAllIcons(){
			foreach (UIWidget widget in icons) {
				widget.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Clears the shown flag and starts the oldest queued achievement, if there is one; this is
		/// how items queued while the panel was inactive get displayed.
		/// </summary>
		public void ShowAchivement(){
			this.OnAnimOut ();
		}

		public void ShowAchivement(AchivementVO achivement){
			// A queued item waits until OnAnimOut runs, either after the current slide-out or
			// through the parameterless overload.
			if (!isShown && this.gameObject.activeSelf) {
				AnimAchivementIn (achivement);
			} else {
				achivements.Add(achivement);
			}
		}
		
		private void AnimAchivementIn(AchivementVO achivement){
			HideAllIcons();		
			view.components.sound.SoundManager.instance.PlaySound (view.components.sound.SoundNames.FX_ACHIVEMENT_PANEL_IN);
			this.isShown = true;
			// Every icon was just hidden, so NUM_MODEL_BUILD shows only the count. MODEL_SKU_BUILD
			// shows a fixed "3". Model categories without a case leave all icons hidden.
			switch (achivement.category) {
			case AchivementEnum.ACHIVEMENT_CATEGORY.BRICKS_COLLECTED:
				this.icon_bricks.gameObject.SetActive(true);
				label.text ="" +achivement.count;
				break;
			case AchivementEnum.ACHIVEMENT_CATEGORY.MODEL_SKU_BUILD:
				this.icon_3in1.gameObject.SetActive(true);
				label.text ="3";
				break;
			case AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD:
				label.text =""+achivement.count;
				break;
			case AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD:
				switch (achivement.modelCategory) {
					case ModelEnum.CATEGORY.BUILDING:
						this.icon_buildings.gameObject.SetActive(true);
						break;
					case ModelEnum.CATEGORY.VEHICLE:
						this.icon_vehicles.gameObject.SetActive(true);
						break;
					case ModelEnum.CATEGORY.CREATURE:
						this.icon_creatures.gameObject.SetActive(true);
						break;
				    case ModelEnum.CATEGORY.MICROBUILD:
				        this.icon_microbuilds.gameObject.SetActive(true);
				        break;
				}
				label.text =""+achivement.count;
				break;
			}
			// Slides the holder to local x 0 over 1 s after a 0.2 s delay, then has iTween send
			// the OnAnimIn message to this object.
			iTween.MoveTo(achivementHolder.gameObject, iTween.Hash("x",0,"islocal", true, "delay",0.2f,"time", 1, "oncompletetarget",this.gameObject, "oncomplete", "OnAnimIn"));
		}

		private void OnAnimIn(){
			view.components.sound.SoundManager.instance.PlaySound (view.components.sound.SoundNames.FX_ACHIVEMENT_PANEL_ON_IN);
			// Holds the panel for 2 s, slides it to local x 280 over 1 s while the out sound plays
			// at the tween start, then calls OnAnimOut.
			iTween.MoveTo(achivementHolder.gameObject, iTween.Hash("x",280,"islocal", true, "delay",2,"time",1, "onstarttarget",view.components.sound.SoundManager.instance.gameObject, "onstart", "PlaySound", "onstartparams", view.components.sound.SoundNames.FX_ACHIVEMENT_PANEL_OUT, "oncompletetarget",this.gameObject, "oncomplete", "OnAnimOut"));
		}
		private void OnAnimOut(){
			this.isShown = false;
			// Queue order is first in, first out: item 0 is shown and then removed, and
			// AnimAchivementIn sets isShown back to true.
			if (achivements.Count > 0) {
				this.AnimAchivementIn(achivements[0]);
				achivements.RemoveAt(0);
			}
		}
	}
	
	public class AchivementPanel3D : MonoBehaviour {
		
		// Use this for initialization
		public void Awake () {
			
		}
		

	}
}
