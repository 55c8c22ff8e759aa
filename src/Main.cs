using view.components.gui;

/// <summary>
/// Starts the framework once, from the Bootstrap scene (MainGui.Awake). Scene roots read
/// INITIALIZED to tell a normal start from a scene opened on its own.
/// </summary>
public class Main
{
	public static bool INITIALIZED { get; private set; }

	public static void Startup()
	{
		if (INITIALIZED)
		{
			return;
		}
		// Set first, so scene roots woken during startup already see the game as started.
		INITIALIZED = true;

		// The startup command takes the persistent GUI root as its body.
		object app = MainGui.instance != null ? MainGui.instance.gameObject : null;
		(ApplicationFacade.Instance as ApplicationFacade).Startup(app);
	}
}
