using UnityEngine;

namespace view.components.build
{
	/// <summary>
	/// Marks the root object of a model made by ModelFactory from its prebuilt mesh.
	/// </summary>
	public class LegoModel : MonoBehaviour
	{
	}
}
