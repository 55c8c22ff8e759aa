// Stand-in for UnityEngine.TextAsset (a text file under Resources).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }

		// As in Unity, the text itself.
		public override string ToString()
		{
			return text;
		}
	}
}
