// Stand-in for UnityEngine.Rect (plain engine stand-in; the game only declares fields of this type).
namespace UnityEngine
{
	public struct Rect
	{
	}
}
