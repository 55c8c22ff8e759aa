// Stand-in for UnityEngine.Events.UnityAction (plain engine stand-in).
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
