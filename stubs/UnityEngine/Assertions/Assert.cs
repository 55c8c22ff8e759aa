// Stand-in for UnityEngine.Assertions.Assert (the namespace is imported; nothing in it is called).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
