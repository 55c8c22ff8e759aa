// Stand-in for UnityEngine.UI.Text (plain engine stand-in; keeps its text).
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; }
	}
}
