using UnityEngine;

namespace view.components.island {
/// <summary>
/// Marks a clickable mesh and points back to the slot that owns it.
/// </summary>
public class BuildSlotClickeable : MonoBehaviour {
	
	public BuildSlot parentSlot;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
}
