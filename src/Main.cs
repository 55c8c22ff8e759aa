using view.components.gui;

/// <summary>
/// Starts the framework once, from the Bootstrap scene (MainGui.Awake). Scene roots read
/// INITIALIZED to tell a normal start from a scene opened on its own.
/// </summary>
public class Main
{
	// The facade marks itself started before it sends the startup, so scene roots woken during
	// startup already see the game as started.
	public static bool INITIALIZED
	{
		get { return ApplicationFacade.isStarted; }
	}

	public static void Startup()
	{
		if (INITIALIZED)
		{
			return;
		}
		// The startup command takes the persistent GUI root (set by MainGui.Awake) as its body.
		(ApplicationFacade.Instance as ApplicationFacade).Startup(MainGui.instance.gameObject);
	}
}
