// Stand-in for UnityEngine.EventSystems.EventSystem (plain engine stand-in; the game only imports the namespace).
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
	}
}
