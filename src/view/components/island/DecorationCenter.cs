/*
 * An empty marker; Decoration takes its position as the visual centre.
 */
using UnityEngine;

namespace view.components.island{
	public class DecorationCenter : MonoBehaviour {
	}
}
