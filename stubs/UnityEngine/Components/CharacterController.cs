// Stand-in for UnityEngine.CharacterController (plain engine stand-in; keeps its shape only).
namespace UnityEngine
{
	public class CharacterController : Collider
	{
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
	}
}
