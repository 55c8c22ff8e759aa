/*
 * Shows model blueprints as image buttons in a scrollable window, with one column per SKU and
 * every game model of that SKU stacked in it. Awake caches the window's widgets and hides
 * everything. SetBlueprints then stores the list and mode, styles the window and calls ShowPrints,
 * which rebuilds all buttons. A release on a selectable button raises OnStartBuild or
 * OnPlaceMicroBuild, depending on the category shown. ShowModel opens a reward window for one
 * model, and its accept button switches to that model's tab; the lookup needs SetModelVOs and an
 * earlier SetBlueprints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using model.vo.island;
using model.vo.legomodel;
using utils;
using view.components.build;

namespace view.components.gui
{
	public class BlueprintPanel : MonoBehaviour
	{
		/// <summary>
		/// Column width in pixels, and the full button height when a column holds a single
		/// variation.
		/// </summary>
		private const int BLUEPRINT_BUTTON_WIDTH = 204;

		/// <summary>
		/// When false, no button gets a release handler, so the panel is view-only even in
		/// clickable mode.
		/// </summary>
		public bool modelsSelectable = false;
		
		/// <summary>
		/// Hidden template that each blueprint button is cloned from.
		/// </summary>
		[SerializeField] private GameObject blueprintOriginal;
		
		[SerializeField] private UIWidget window;
		
		[SerializeField] private UIWidget rewardWindow;
		[SerializeField] private UIWidget rewardBlueprint;
		[SerializeField] private BuildButton acceptRewardButton;
		private UITexture rewardImage;
		
		public bool isShowingMicrobuilds { get; private set; }
		
		private UIWidget blueprintBg;
		
		private UIWidget winBtnClose;
		private UIWidget winMainBg;
		private UIWidget winMicrobuildLogo;
		private UIWidget winBlueprintLogo;
		private UIWidget winScrollbarFront;
		private UIScrollView scrollView;
		private UIDragScrollView dragScrollView;
		private BoxCollider dragScrollViewHitarea;
		
		/// <summary>
		/// Colors are given as 0–255 channel values scaled to Unity's 0–1 range.
		/// </summary>
		public static Color modelColorMicroBuild = new Color(79f / 255f, 205f / 255f, 203f / 255f);
		public static Color modelColorBase = new Color(77f / 255f, 186f / 255f, 216f / 255f);
		public static Color modelColorDisabled = new Color(148f / 255f, 217f / 255f, 236f / 255f);

		private DepthSort windowDepthSort;
		
		private UIWidget tabButtonContainer;
		private GameObject tabButtonBuilding;
		private GameObject tabButtonVehicle;
		private GameObject tabButtonCreature;
		private Dictionary<ModelEnum.CATEGORY, GameObject> tabButtons = new Dictionary<ModelEnum.CATEGORY, GameObject>();

		private List<ModelGameData> currentBluePrints;

		public string selectedBuildId { get; set; }
		public BuildslotData currentBuildslotData { get; set; }
	
		private List<GameObject> blueprintButtons = new List<GameObject>();
		private List<Material> blueprintMaterials = new List<Material>();
		private Dictionary<string, LegoModelVO> legomodelVO;
		
		/// <summary>
		/// Maps each loaded preview texture to the first UITexture and shader that used it. It is
		/// cleared on every redraw, and a texture that repeats is not added again.
		/// </summary>
		private Dictionary<Texture, KeyValuePair<UITexture,Shader>> blueprintTextures = new Dictionary<Texture, KeyValuePair<UITexture, Shader>>();

		private ModelEnum.CATEGORY currentCategory;
		
		public event BlueprintEvent OnPlaceMicroBuild;
		public event BlueprintEvent OnStartBuild;
		public delegate void BlueprintEvent(string id);

		private int currentBricks;
		private bool isClickAble;

		public event MainGuiMediator.GuiEvent OnClose;
		
		
		private void SetupBlueprintButtonTemplate()
		{
			// First() throws if the template has no child widget named BlueprintBg.
			blueprintBg = blueprintOriginal.GetComponentsInChildren<UIWidget>().Where(w => w.name == "BlueprintBg").First();
			blueprintOriginal.SetActive( false );
		}
		
		private void SetupWindow()
		{
			// Every widget lookup below goes by child name, and First() throws if a name is
			// absent. Because Dictionary.Add throws on a repeated key, this setup can run only
			// once, so Awake is its only caller.
			windowDepthSort = window.GetComponent<DepthSort>();
			windowDepthSort.UpdateDepth(400);
			
			UIWidget[] widgets = window.GetComponentsInChildren<UIWidget>();
			winBtnClose = widgets.Where(w => w.name == "ButtonClose").First();
			winMainBg = widgets.Where(w => w.name == "BgMain").First();
			winMicrobuildLogo = widgets.Where(w => w.name == "MicrobuildLogo").First();
			winBlueprintLogo = widgets.Where(w => w.name == "BlueprintLogo").First();
			winScrollbarFront = widgets.Where(w => w.name == "ScrollForeground").First();

			tabButtonContainer = widgets.Where(w => w.name == "Tabs").First();
			tabButtonBuilding = widgets.Where(w => w.name == "ButtonBuilding").First().gameObject;
			tabButtons.Add(ModelEnum.CATEGORY.BUILDING, tabButtonBuilding);
			tabButtonCreature = widgets.Where(w => w.name == "ButtonCreature").First().gameObject;
			tabButtons.Add(ModelEnum.CATEGORY.CREATURE, tabButtonCreature);
			tabButtonVehicle = widgets.Where(w => w.name== "ButtonVehicle").First().gameObject;
			tabButtons.Add(ModelEnum.CATEGORY.VEHICLE, tabButtonVehicle);

			// Each tab learns its category here and reports it back through
			// HandleOnTabButtonRelease when released.
			foreach (KeyValuePair<ModelEnum.CATEGORY, GameObject> pair in tabButtons)
			{
				BlueprintTab tab = pair.Value.gameObject.GetComponent<BlueprintTab>();
				tab.category = pair.Key;
				tab.OnRelease += HandleOnTabButtonRelease;
			}

			scrollView = window.GetComponentInChildren<UIScrollView>();
			dragScrollView = window.GetComponentInChildren<UIDragScrollView>();
			dragScrollViewHitarea = dragScrollView.GetComponentInChildren<BoxCollider>();
		}
		
		public void Awake () {
			
			SetupBlueprintButtonTemplate();
			SetupWindow();
			
			// The reward image is added at the highest depth. It is then registered with the
			// reward window's DepthSort, so it draws over that window's other widgets.
			rewardImage = rewardBlueprint.gameObject.AddWidget<UITexture>(int.MaxValue);
			rewardImage.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			rewardImage.width = 313;
			rewardImage.height = 181;
			rewardImage.transform.localPosition = new Vector3(5f, 30f, 0f);
			rewardImage.MakePixelPerfect();
			
			acceptRewardButton.OnRelease += HandleOnAcceptPress;
			
			DepthSort rewardDepthSort = rewardWindow.GetComponent<DepthSort>();
			rewardDepthSort.AddChild(rewardImage);
			
			// Everything starts hidden until SetBlueprints or ShowModel opens a part of it.
			rewardWindow.gameObject.SetActive(false);
			window.gameObject.SetActive(false);
			scrollView.gameObject.SetActive(false);
		}

		/// <summary>
		/// Destroys the buttons and the materials made for their images.
		/// </summary>
		private void Clear()
		{
			foreach (GameObject obj in blueprintButtons)
			{
				UnityEngine.Object.Destroy(obj);
			}
			blueprintButtons.Clear();
			// Materials made with new Material are not freed when their GameObject is destroyed,
			// so they are tracked and destroyed one by one.
			foreach (Material mat in blueprintMaterials)
			{
				UnityEngine.Object.Destroy(mat);
			}
			blueprintMaterials.Clear();
		}

		/// <summary>
		/// Tab release: marks the tab as selected, then redraws only that category.
		/// </summary>
		private void HandleOnTabButtonRelease(ModelEnum.CATEGORY category)
		{
			SetSelectedTab(category);
			
			ShowPrints(category);
		}
		
		private void SetSelectedTab(ModelEnum.CATEGORY category)
		{
			foreach (KeyValuePair<ModelEnum.CATEGORY, GameObject> pair in tabButtons)
			{
				if (pair.Key == category)
				{
					pair.Value.GetComponent<BlueprintTab>().setSelected(true);
				}
				else
				{
					pair.Value.GetComponent<BlueprintTab>().setSelected(false);
				}
			}
		}

		
		private void ForceColorUpdate(UIButton button)
		{
			// Puts the tween target's color back to the button's default color at once.
			button.tweenTarget.GetComponent<UIWidget>().color = button.defaultColor;
		}

		public void SetModelVOs(Dictionary<string, LegoModelVO> modelVo)
		{
			legomodelVO = modelVo;
		}
		
		private void SortListBySKU(ref List<ModelGameData> prints)
		{
			// SKUs are strings, so they sort as text. For example "10" comes before "9", and ties
			// are broken by price.
			prints = prints.OrderBy(c => c.sku).ThenBy(c => c.price).ToList();
		}
		
		private List<ModelGameData> allModelsInGame;
		
		
		private List<ModelGameData> allUnlocked;
		
		/// <summary>
		/// Defaults the preferred category to VEHICLE.
		/// </summary>
		public void SetBlueprints(List<ModelGameData> prints, int bricks, bool clickable, List<ModelGameData> allUnlocked)
		{
			SetBlueprints(prints, bricks, clickable, ModelEnum.CATEGORY.VEHICLE, allUnlocked);
		}
		
		public void SetBlueprints(List<ModelGameData> prints, int bricks, bool clickable, ModelEnum.CATEGORY prefered, List<ModelGameData> _allUnlocked)
		{
			Debug.Log("SetBlueprints. clickable? " + clickable);

			// The full model catalogue is loaded and sorted once, on the first call, and kept for
			// later column lookups.
			if (allModelsInGame == null)
			{
				allModelsInGame = ModelResources.Instance.GetAllModelGameData().Values.ToList();
				SortListBySKU(ref allModelsInGame);
			}

			allUnlocked = _allUnlocked;

			this.gameObject.SetActive(true);
			window.gameObject.SetActive(true);
			scrollView.gameObject.SetActive(true);
			
			windowDepthSort = window.GetComponent<DepthSort>();
			windowDepthSort.UpdateDepth(400);
			
			currentBluePrints = prints;
			currentBricks = bricks;
			isClickAble = clickable;
			
			ModelEnum.CATEGORY showCategory;

			// Non-clickable is browse mode: it uses a taller window and visible tabs, and falls
			// back to BUILDING when NONE is preferred.
			if (!clickable)
			{
				showCategory = prefered == ModelEnum.CATEGORY.NONE ? ModelEnum.CATEGORY.BUILDING : prefered;

				window.height = 640;

				winMainBg.color = modelColorBase;
				winScrollbarFront.color = modelColorBase;
				blueprintBg.color = modelColorBase;

				tabButtonContainer.gameObject.SetActive(true);
				winMicrobuildLogo.gameObject.SetActive(false);
				winBlueprintLogo.gameObject.SetActive(true);
				
				dragScrollView.transform.localPosition = new Vector3(-310, -150, 0);
				
				SetSelectedTab(showCategory);
			}
			else
			{
				// Clickable mode takes its category from the first print, so prints must not be
				// empty here.
				showCategory = prints[0].category;
				
				window.height = 590;

				if (showCategory == ModelEnum.CATEGORY.MICROBUILD)
				{
					dragScrollView.transform.localPosition = new Vector3(-310, -100, 0);

					winMainBg.color = modelColorMicroBuild;
					winScrollbarFront.color = modelColorMicroBuild;
					blueprintBg.color = modelColorMicroBuild;

					winMicrobuildLogo.gameObject.SetActive(true);
					winBlueprintLogo.gameObject.SetActive(false);
				}
				else
				{
					// NONE makes ShowPrints show every non-microbuild print, with the tabs hidden.
					showCategory = ModelEnum.CATEGORY.NONE;
					dragScrollView.transform.localPosition = new Vector3(-310, -100, 0);

					winMainBg.color = modelColorBase;
					winScrollbarFront.color = modelColorBase;
					blueprintBg.color = modelColorBase;

					winMicrobuildLogo.gameObject.SetActive(false);
					winBlueprintLogo.gameObject.SetActive(true);
				}

				tabButtonContainer.gameObject.SetActive(false);
			}
			
			ShowPrints(showCategory);
			// Set after drawing, so it reflects the category actually shown.
			isShowingMicrobuilds = showCategory == ModelEnum.CATEGORY.MICROBUILD;
		}

		private List<ModelGameData> GetAllModelDataOfSku (int sku)
		{
			// Compares against the SKU as text and returns the matches cheapest first.
			return allModelsInGame.Where(n => n.sku == sku.ToString()).OrderBy(n => n.price).ToList();
		}
		

		private void ShowPrints(ModelEnum.CATEGORY showCategory)
		{
			// The old buttons are destroyed before new ones are cloned, so repeated tab switches
			// don't pile up buttons.
			Clear();
			blueprintTextures.Clear();

			currentCategory = showCategory;
			
			List<ModelGameData> prints;
			
			if (showCategory == ModelEnum.CATEGORY.NONE)
			{
				prints = currentBluePrints.Where(m => m.category != ModelEnum.CATEGORY.MICROBUILD).ToList();
			}
			else
			{
				prints = currentBluePrints.Where(m => m.category == showCategory).ToList();
			}
			
			// Orders by the SKU string and then reverses it, so text-descending: "9" comes before
			// "10", and empty SKUs fall last.
			prints = prints.OrderBy(m => m.sku).Reverse().ToList();
			
			int lastSku = -1;
			Vector2 pos = new Vector2(20, 0);

			int variationsInRow = 0;
			float blueprintButtonMarginalLeft = 0;
			
			float[] blueprintButtonVariationMarginals = new float[3];
			
			float nextRowMoveAmount = 0.7f;
			
			// printIndex is advanced inside the body. It moves past one entry for an empty SKU, or
			// past the whole run of entries that share a SKU.
			for (int printIndex = 0; printIndex < prints.Count;)
			{
				ModelGameData mgd = prints [printIndex];
				
				List<ModelGameData> allOfThisSku;
	
				int skuInt = -1;
				
				// A model with no SKU is drawn alone. It switches vertical spacing to 1.1 button
				// heights, and that setting stays for the rest of this redraw.
				if (mgd.sku == string.Empty)
				{
					allOfThisSku = new List<ModelGameData>();
					allOfThisSku.Add(mgd);
					nextRowMoveAmount = 1.1f;
					
					printIndex++;
					
					// After the increment, an odd index other than 1 starts a new column. For
					// example, indices 0 and 1 leave printIndex at 1 and 2 and share a column, and
					// index 2 leaves 3 and moves right.
					if ((printIndex % 2) == 1 && (printIndex != 1))
					{
						pos.x += BLUEPRINT_BUTTON_WIDTH + 30 + blueprintButtonMarginalLeft;
						pos.y = 0;
					}
	
				}
				else
				{
					skuInt = int.Parse(mgd.sku);
					allOfThisSku = GetAllModelDataOfSku(skuInt);
	
					// Skips every consecutive entry with this SKU, so a SKU listed several times
					// yields one column.
					int nextIndexWithDifferentSku = printIndex;
					variationsInRow = 0;
					while (nextIndexWithDifferentSku < prints.Count && prints[nextIndexWithDifferentSku].sku == mgd.sku)
					{
						variationsInRow++;
						nextIndexWithDifferentSku++;
					}
	
					printIndex = nextIndexWithDifferentSku;
	
					// Every SKU column after the first moves right by the button width plus a 30
					// pixel gap.
					if (lastSku > -1)
					{
						pos.x += BLUEPRINT_BUTTON_WIDTH + 30 + blueprintButtonMarginalLeft;
						pos.y = 0;
					}
	
					variationsInRow = 3;
	
					if (variationsInRow == 1)
					{
						blueprintButtonVariationMarginals[0] = blueprintButtonMarginalLeft = 0;
					}
					else if (variationsInRow == 2)
					{
						blueprintButtonVariationMarginals[0] = 0;
						blueprintButtonMarginalLeft = blueprintButtonVariationMarginals[1] = UnityEngine.Random.Range(0, 0);
					}
					else if (variationsInRow == 3)
					{
						blueprintButtonVariationMarginals[0] = 0;
						blueprintButtonMarginalLeft = blueprintButtonVariationMarginals[1] = UnityEngine.Random.Range(0, 0);
						blueprintButtonVariationMarginals[2] = blueprintButtonVariationMarginals[1] / 2f;
					}
	
					for (int doShuffle = 0; doShuffle < 10; doShuffle++)
					{
						int indexA = UnityEngine.Random.Range(0, variationsInRow);
						int indexB = UnityEngine.Random.Range(0, variationsInRow);
	
						float backup = blueprintButtonVariationMarginals[indexA];
						blueprintButtonVariationMarginals[indexA] = blueprintButtonVariationMarginals[indexB];
						blueprintButtonVariationMarginals[indexB] = backup;
					}
	
					lastSku = skuInt;
				}
						
				// The column draws every catalogue model of this SKU, cheapest first, and not only
				// those in prints. Models outside the list are shown faded.
				for (int variationIndex = 0; variationIndex < allOfThisSku.Count; variationIndex++)
				{
					mgd = allOfThisSku[variationIndex];
					
					// In clickable mode, a model counts as listed if it is anywhere in
					// currentBluePrints, even outside the filtered category.
					bool modelIsInCurrentBluePrintList = 
						prints.Find(b => b.id == mgd.id) != null
						|| (isClickAble && currentBluePrints.Find(b => b.id == mgd.id) != null);

					bool modelIsUnlocked = false;
					// A null unlocked list counts every model as unlocked.
					if (allUnlocked != null)
					{
						for (int i = 0; i < allUnlocked.Count; i++)
						{
							if (mgd.id == allUnlocked[i].id)
							{
								modelIsUnlocked = true;
								break;
							}
						}
					}
					else
					{
						modelIsUnlocked = true;
					}

					// Clones the hidden template under the drag scroll view, so the clone must be
					// activated explicitly.
					GameObject blueprintButton = NGUITools.AddChild(dragScrollView.gameObject, blueprintOriginal);
					blueprintButton.gameObject.SetActive( true );
					blueprintButton.name = "BuildButton_" + mgd.id + "_" + printIndex;
					
					UIWidget blueprintButtonSprite = blueprintButton.GetComponent<UIWidget>();
					// The height drops 15 pixels per variation beyond the first. With
					// variationsInRow at 3 that is 204 - 2*15 = 174.
					blueprintButtonSprite.height = BLUEPRINT_BUTTON_WIDTH - Mathf.Max( 0, variationsInRow - 1 ) * 15;
					blueprintButtonSprite.MarkAsChanged();
					
					blueprintButton.transform.localPosition = pos + new Vector2(blueprintButtonVariationMarginals[variationIndex], 0);
					blueprintButtons.Add(blueprintButton);
	
					UILabel[] texts = blueprintButton.GetComponentsInChildren<UILabel>();
					foreach (UILabel text in texts)
					{
						if (text.name == "ModelName")
						{
							text.text = skuInt.ToString();
						}
					}

					UIWidget[] widgets = blueprintButton.GetComponentsInChildren<UIWidget>();
					foreach (UIWidget bg in widgets)
					{
						if (bg.name == "Unlocked")
						{
							bg.gameObject.SetActive(mgd.unlockable);
						}

						if (bg.name == "Insufficient")
						{
							bg.gameObject.SetActive(false);
						}

						if (bg.name == "BlueprintBg")
						{
							bg.color = modelColorBase;
						}
					}
					
					Shader originalShader = null;

					UITexture imageTexture = blueprintButton.AddWidget<UITexture>(int.MaxValue);
					// Models not in the current list get half alpha; listed ones keep full alpha.
					if (!modelIsInCurrentBluePrintList)
					{
						if (modelIsUnlocked)
						{
							originalShader = Shader.Find("Unlit/Transparent Colored");
							imageTexture.material = new Material(originalShader);
							imageTexture.color = new Color(imageTexture.color.r, imageTexture.color.g, imageTexture.color.b, 0.5f);
						}
						else
						{
							originalShader = Shader.Find("Unlit/Transparent Colored");
							imageTexture.material = new Material(originalShader);
							imageTexture.color = new Color(imageTexture.color.r, imageTexture.color.g, imageTexture.color.b, 0.5f);
						}
					}
					else
					{
						originalShader = Shader.Find("Unlit/Transparent Colored");
						imageTexture.material = new Material(originalShader);
					}
					// Tracked so Clear can destroy it on the next redraw.
					blueprintMaterials.Add(imageTexture.material);
					
					// The preview is loaded from Resources at Models/<id>/ImageLarge/<id>. A
					// missing file leaves the main texture null.
					Texture2D imageTex2d = Resources.Load<Texture>("Models/" + mgd.id + "/ImageLarge/"+ mgd.id) as Texture2D;

					if (imageTex2d != null && !blueprintTextures.ContainsKey(imageTex2d))
					{
						blueprintTextures.Add(imageTex2d, new KeyValuePair<UITexture, Shader>(imageTexture, originalShader));
					}

					imageTexture.material.mainTexture = imageTex2d;
					float blueprintImageScale = 0.6f;
					// The image is scaled by 0.6: (int)198.6 = 198 wide and (int)108.6 = 108 high.
					imageTexture.width = (int) (331f * blueprintImageScale);
					imageTexture.height = (int)(181f * blueprintImageScale);
					// Integer subtraction and division: (174 - 108) / 2 = 33, which centres the
					// image vertically in the button.
					float blueprintImageOffset = (blueprintButtonSprite.height - imageTexture.height) / 2;

					imageTexture.depth = 411;
					imageTexture.rawPivot = UIWidget.Pivot.TopLeft;
					imageTexture.transform.localPosition = new Vector3(8 + (variationIndex == 1 ? 0 : 0), -blueprintImageOffset + (variationIndex == 2 ? -9 : 0), 0);
					imageTexture.MakePixelPerfectBlueprintPanel();
					
					BuildButton button = blueprintButton.GetComponent<BuildButton>();
					button.id = mgd.id;
					// Only listed models on a selectable panel stay interactive. The others lose
					// both BuildButton and UIEventTrigger, and Destroy is deferred to the frame's
					// end, so button.gameObject is still readable on the next line.
					if (modelIsInCurrentBluePrintList && modelsSelectable)
					{
						button.OnRelease += OnBlueprintButton;
					}
					else
					{
						UnityEngine.Object.Destroy(button);
						UIEventTrigger trigger = button.gameObject.GetComponent<UIEventTrigger>();
						if (trigger != null)
						{
							UnityEngine.Object.Destroy(trigger);
						}
					}

					// The next variation in the column goes below this one, spaced by the button
					// height times 0.7, or times 1.1 after a SKU-less model.
					pos.y = pos.y - (blueprintButtonSprite.height * nextRowMoveAmount);
				}
			}

			blueprintOriginal.SetActive( false );

			// The hit area reaches the right edge of the last column drawn.
			dragScrollViewHitarea.size = new Vector3(pos.x + BLUEPRINT_BUTTON_WIDTH, -468, 0);
			// Centring on half the size places the box's corner at the origin, offset 30 pixels
			// up.
			dragScrollViewHitarea.center = (dragScrollViewHitarea.size / 2) + new Vector3(0, 30, 0);

			// Scrolls back to the start, since the content width may have changed.
			scrollView.ResetPosition();
		}

		public void Hide()
		{
			// OnClose fires only when the panel actually goes from open to hidden, so repeated
			// calls don't raise it again.
			if (this.gameObject.activeSelf == true)
			{
				this.gameObject.SetActive(false);
				if (OnClose != null)
				{
					OnClose();
				}
			}
		}
		
		public bool IsOpen()
		{
			return this.gameObject.activeSelf;
		}
		
		private void Update()
		{
			// Once a ModelBuilder instance exists and more than 12 seconds have passed since the
			// level loaded, the panel deactivates every frame. Unlike Hide, this does not raise
			// OnClose.
			if (ModelBuilder.instance != null && Time.timeSinceLevelLoad > 12)
			{
				this.gameObject.SetActive( false );
			}
		}

		private void OnBlueprintButton (string id)
		{
			// Releases that end a scroll drag are ignored so that dragging does not start a build.
			// Non-clickable mode ignores all releases.
			if (scrollView.isDragging == false && isClickAble == true)
			{
				selectedBuildId = id;
				
				// The event is chosen by the category on screen, not by the pressed model's own
				// category.
				switch (currentCategory)
				{
					case ModelEnum.CATEGORY.MICROBUILD:
						if (OnPlaceMicroBuild != null) 
						{
							OnPlaceMicroBuild(id);
						}
						break;
					
					default:
						if (OnStartBuild != null) 
						{
							OnStartBuild(id);
						}
						break;
				}
			}
		}
		
		public void ShowModel(LegoModelVO legomodel)
		{
			// Raises the reward window to depth 1100 so it draws above the blueprint window's 400.
			rewardWindow.GetComponent<DepthSort>().UpdateDepth(1100);
			
			rewardWindow.gameObject.SetActive(true);
			rewardImage.gameObject.SetActive(true);
			rewardImage.material.mainTexture = Resources.Load<Texture>("Models/" + legomodel.id + "/ImageLarge/"+ legomodel.id) as Texture2D;
			
			// Appends to the list set by SetBlueprints, so that call must come first. The added
			// model then counts as listed on the next redraw.
			currentBluePrints.Add(legomodel.modelGameData);
			acceptRewardButton.id = legomodel.id;
		}
		
		private void HandleOnAcceptPress(string id)
		{
			// Needs SetModelVOs to have supplied this id, or the lookup throws. It switches to the
			// model's category tab and redraws it.
			HandleOnTabButtonRelease(legomodelVO[id].modelGameData.category);

			rewardWindow.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// A category tab that reports its own category on release and swaps between its Selected and
	/// Deselected art.
	/// </summary>
	public class BlueprintTab : MonoBehaviour
	{
		public ModelEnum.CATEGORY category { get; set; }
		
		private UIWidget selectedSprite;
		private UIWidget deselectedSprite;
		private UIWidget sprite;
		
		public void Awake () {
		
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			// First() throws if any of the three named child widgets is missing.
			selectedSprite = widgets.Where(w => w.name == "Selected").First();
			deselectedSprite = widgets.Where(w => w.name == "Deselected").First();
			sprite = widgets.Where(w => w.name == "Sprite").First();
		}
		
		public event BlueprintTabEvent OnRelease;
		public delegate void BlueprintTabEvent(ModelEnum.CATEGORY category);
		
		public void setSelected(bool value)
		{
			selectedSprite.gameObject.SetActive(value);
			deselectedSprite.gameObject.SetActive(!value);
			
			// Fades the tab's sprite over 0.1 seconds to white when selected, or to the disabled
			// color otherwise.
			TweenColor.Begin(sprite.gameObject, 0.1f, value
				? Color.white
				: BlueprintPanel.modelColorDisabled
			);
		}
		
		public void UIEventTriggerOnRelease()
		{
			// Passes the category given by BlueprintPanel.SetupWindow; with no subscriber nothing
			// happens.
			if (OnRelease != null) OnRelease(category);
		}
	}
}
