// Stand-in for UnityEngine.KeyCode (plain engine stand-in; the keys the game asks about).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		F = 102,
		P = 112
	}
}
