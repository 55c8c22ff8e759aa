// Stand-in for UnityEngine.Canvas (plain engine stand-in; draws nothing).
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}
}
