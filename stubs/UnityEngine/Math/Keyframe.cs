// Stand-in for UnityEngine.Keyframe (plain engine stand-in; a key of an AnimationCurve).
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}
}
