namespace Cape.LegoSdk.Core
{
	/// <summary>
	/// Where the SDK start-up stands. None must stay the lowest value: LegoCoreSdk tests
	/// "State > None" for "started".
	/// </summary>
	public enum CoreSdkState
	{
		None,
		Initializing,
		Initialized,
		// The remote configuration switched the app off.
		KillSwitch,
		// The app is older than the remote configuration allows.
		Version
	}
}
