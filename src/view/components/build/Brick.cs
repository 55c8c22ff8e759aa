using UnityEngine;
using model.vo.legomodel;

namespace view.components.build
{
	/// <summary>
	/// One brick of a model being built. It remembers its assembled pose inside its group, so
	/// the group can put it back there.
	/// </summary>
	public class Brick : MonoBehaviour
	{
		public string id;
		public BrickData brickdata;

		public bool isAtStartpos { get; set; }

		// Assembled local pose, saved by SaveStartPosition.
		public Vector3 startPosition { get; private set; }
		public Quaternion startRotation { get; private set; }

		public void SaveStartPosition()
		{
			startPosition = transform.localPosition;
			startRotation = transform.localRotation;
		}
	}
}
