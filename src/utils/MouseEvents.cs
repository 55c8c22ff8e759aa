/*
 * Returns true only on the frame the left button goes down while the first object hit by a ray
 * from the main camera through the cursor is hitObj.
 */
using UnityEngine;

namespace utils {
	class MouseEvents
	{

		public static bool IsMouseDownOn(GameObject hitObj) {
			if(Input.GetMouseButtonDown(0))
			{
				RaycastHit mouseDownHit;
				mouseDownHit = new RaycastHit();
				
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				
				if(Physics.Raycast(ray, out mouseDownHit))
				{
					GameObject obj = mouseDownHit.transform.gameObject;
					if(hitObj == obj)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			
			//no hit
			return false;
		}
	
	}
}
