// Stand-in for the LegoSDK and LegoSDK.Events namespaces of the maker's SDK: the game imports them but uses no type of them.
namespace LegoSDK
{
	// Present so that `using LegoSDK;` compiles.
	public static class LegoSdkPlaceholder
	{
	}
}

namespace LegoSDK.Events
{
	// Present so that `using LegoSDK.Events;` compiles.
	public static class LegoSdkEventsPlaceholder
	{
	}
}
