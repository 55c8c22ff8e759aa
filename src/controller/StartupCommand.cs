using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Cape.LegoSdk.Core;
using model;
using model.vo;
using view;
using view.components;
using view.components.gui;
using view.components.gui.debug;
using view.components.input;
using view.components.sound;
using view.sound;

namespace controller
{
	/// <summary>
	/// Registers every proxy, then the mediators that live as long as the game, then loads the
	/// first scene. The body is the persistent GUI root (the GameObject carrying MainGui).
	/// </summary>
	public class StartupCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			GameObject guiRoot = note.Body as GameObject;

			// SavegameSlotsProxy reads SaveLoadProxy while it is constructed.
			Facade.RegisterProxy(new TrackingProxy());
			Facade.RegisterProxy(new SaveLoadProxy());
			Facade.RegisterProxy(new SavegameSlotsProxy());
			Facade.RegisterProxy(new NavigationProxy());
			Facade.RegisterProxy(new LegoModelProxy());
			Facade.RegisterProxy(new PlayerProxy());
			Facade.RegisterProxy(new SKUDynamicMissionsProxy());
			Facade.RegisterProxy(new EconomyProxy());
			Facade.RegisterProxy(new BuildStateProxy());
			Facade.RegisterProxy(new AchivementProxy());
			Facade.RegisterProxy(new WorldProxy());
			Facade.RegisterProxy(new SitemapAndLoginProxy());
			Facade.RegisterProxy(new UnlockCodeProxy());

			// MainGuiMediator loads the sitemap into the proxies above when it registers, and the
			// other mediators and the scene mediators look it up.
			Facade.RegisterMediator(new MainGuiMediator(guiRoot));
			Facade.RegisterMediator(new LoaderMediator(guiRoot.GetComponentInChildren<LoaderPanel>(true).gameObject));
			Facade.RegisterMediator(new SKUAwardPanelMediator(guiRoot.GetComponentInChildren<SKUAwardPanel>(true).gameObject));
			Facade.RegisterMediator(new DebugMenuMediator(guiRoot.GetComponentInChildren<DebugMenu>(true).gameObject));
			Facade.RegisterMediator(new InputMediator(InputHandler.CreateTouchInputHandler()));
			Facade.RegisterMediator(new ApplicationStateMonitorMediator(CreateApplicationStateMonitor()));
			Facade.RegisterMediator(new SoundMediator(SoundManager.instance.gameObject));

			// A scene opened on its own (an island sets START_ISLAND) is loaded again through
			// the game.
			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = Config.START_ISLAND != null ? Config.START_ISLAND : Config.STARTUP_SCENE;
			SendNotification("changeScene", changeSceneVO);

			// Last: a configuration that SanityCheckCoreConfig refuses throws here.
			LegoCoreSdk.Instance.Initialize();
		}

		private GameObject CreateApplicationStateMonitor()
		{
			GameObject monitor = new GameObject("_ApplicationStateMonitor");
			Object.DontDestroyOnLoad(monitor);
			monitor.AddComponent<ApplicationStateMonitor>();
			return monitor;
		}
	}
}
