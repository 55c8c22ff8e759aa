// Stand-in for UnityEngine.AudioClip (plain engine stand-in; a silent clip).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length
		{
			get { return 0f; }
		}
	}
}
