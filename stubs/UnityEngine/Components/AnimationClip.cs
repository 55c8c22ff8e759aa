// Stand-in for UnityEngine.AnimationClip (plain engine stand-in; no curves).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}
}
