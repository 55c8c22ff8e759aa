// Stand-in for the UnityEditor namespace (imported by src/MakeUnityShellScript.cs only; nothing in it is called).
namespace UnityEditor
{
	public static class EditorApplication
	{
	}
}
