/*
 * 3D stage for the loading screen. AddModel destroys the previous model and vehicle and picks a
 * dummy from the island and flying flags. It places the prefab there, or an empty placeholder if
 * the prefab is null, and tweens it from zero scale after 0.4 s. For islands it also spawns a
 * plane or boat prefab inside the water and sky backdrop and grows the backdrop back to its Awake
 * scale. RemoveModel destroys the vehicle and plays the scale tween in reverse. BrickColor
 * forwards a color to a LoadingBrickSwapper on the current model.
 */
using UnityEngine;

namespace view.components.gui
{
	public class LoaderPanel3D : MonoBehaviour
	{
		private Renderer[] renders;
		
		[SerializeField]
		private AnimationCurve modelAnimIn;
		
		[SerializeField]
		private GameObject waterAndSky;
		
		[SerializeField]
		private GameObject planeDummy;
		
		[SerializeField]
		private GameObject boatDummy;
		
		[SerializeField]
		private GameObject defaultDummy;
		
		[SerializeField]
		private string boatPrefab;
		[SerializeField]
		private string planePrefab;
		
		public LoadingBrickSwapper rotatingBrick;
		
		private GameObject[] all;
		private GameObject current;
		
		private TweenScale currentTween;
		private GameObject tmpObj;
		private Vector3 waterAndSkyScale;
		
		public Color BrickColor
		{
			set 
			{
				// Before any model is added, or on a model without LoadingBrickSwapper, the color
				// is dropped.
				if (current == null) return;
				
				LoadingBrickSwapper lbs = current.GetComponent<LoadingBrickSwapper>();
				if(lbs != null)
				{
					lbs.BrickColor = value;
				}
			}
		}
		
		private void Awake()
		{
			all = new GameObject[]{planeDummy, rotatingBrick.gameObject};
			// The backdrop scale is read once, so each AddModel grows it back to the same size
			// even after it was shrunk.
			waterAndSkyScale = waterAndSky.transform.localScale;
		}

		public void AddModel(GameObject prefab, bool isIsland, bool isFlying)
		{
			if (current != null)
			{
				GameObject.Destroy(current);
			}
			if (tmpObj != null)
			{
				GameObject.Destroy(tmpObj);
			}
			
			// Island and flying goes to the plane dummy, island only goes to the boat dummy, and
			// anything else goes to the default dummy.
			GameObject toUse = isIsland ? (isFlying ? planeDummy : boatDummy) : defaultDummy;
			if (prefab != null)
			{
				current = GameObject.Instantiate(prefab);
			}
			else
			{
				current = new GameObject();
				current.name = "MissingLoaderObject";
			}
			
			current.transform.parent = toUse.transform;
			current.transform.localPosition = Vector3.zero;
			current.transform.localScale = Vector3.one;
			current.transform.localRotation = Quaternion.identity;
			
			if (isIsland)
			{
				string nameToUse = isFlying ? planePrefab : boatPrefab;
				GameObject ship = (GameObject)GameObject.Instantiate(Resources.Load(nameToUse));
				ship.transform.parent = waterAndSky.transform;
				ship.transform.localPosition = Vector3.zero;
				ship.transform.localScale = Vector3.one * 0.45f;
				ship.transform.localRotation = Quaternion.identity;
				tmpObj = ship;
				
				Vector3 vec = waterAndSkyScale;
				// The backdrop starts at a tenth of its scale at Awake and grows back to it over
				// one second.
				waterAndSky.transform.localScale = vec * 0.1f;
				iTween.ScaleTo(waterAndSky, iTween.Hash("scale", vec, "time", 1f));
			}
			else
			{
				// Passing true includes inactive children, so the whole model hierarchy ends up on
				// the dummy's layer.
				var childTransforms = current.GetComponentsInChildren<Transform>(true);
				foreach (var childTrans in childTransforms)
				{
					childTrans.gameObject.layer = toUse.layer;
				}
			}
			
			waterAndSky.SetActive(isIsland);

			// Scale is zeroed before the delayed tween, so the model stays invisible during the
			// 0.4 s delay.
			current.transform.localScale = Vector3.zero;
			currentTween = UITweener.Begin<TweenScale>(current, 0.4f);
			currentTween.delay = 0.4f;
			currentTween.from = Vector3.zero;
			currentTween.to = Vector3.one;
			currentTween.animationCurve = modelAnimIn;
		}
		
		public void RemoveModel()
		{
			if (tmpObj != null)
				GameObject.Destroy(tmpObj);
			
			// Relies on an earlier AddModel to have set currentTween. The delay is cleared so the
			// shrink starts at once.
			currentTween.delay = 0f;
			currentTween.PlayReverse();
		}
	}
}
