using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// The visual centre is cached in Awake, so moving the object later leaves it stale.
	/// </summary>
	public class Decoration : MonoBehaviour {
		public string id;

		/*	In inpector we can put a "DecorationCenter" object to determine the center in case the decoration is offset
		 */
		Vector3 visualCenter;
		[HideInInspector]
		public bool isActive { get; set; }
	    public string areaId
	    {
	        get; 
	        set;
	    }

		public void Awake(){
			var center = GetComponentInChildren<DecorationCenter>();
			if(center!=null)
				visualCenter = center.transform.position;
			else{
				// Without a DecorationCenter child, the centre of the model's bounds is used.
				visualCenter = ModelFactory.GetBounds(gameObject, false).center; 
			}
		}
		public Vector3 GetVisualCenter(){
			return visualCenter;
		}
	}
}
