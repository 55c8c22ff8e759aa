using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using view.components;
using view.components.gui;
using view.components.gui.debug;
using view.components.gui.users;

/// <summary>
/// Does the engine player's part and no more: sets the data folder, opens the Bootstrap scene,
/// places each scene's content when the game loads it, and runs frames.
/// </summary>
public class Player
{
	// The panels MainGuiMediator and StartupCommand look up under the GUI root.
	static readonly Type[] guiPanels = {
		typeof(Backdrop), typeof(MicroBuildPanel), typeof(IslandPanel), typeof(InfoPanel), typeof(BlueprintPanel),
		typeof(BackPanel), typeof(ModelInfoPanel), typeof(BuildModePanel), typeof(AchivementPanel), typeof(MapPanel),
		typeof(LoaderPanel), typeof(LoaderPanel3D), typeof(BuildMissionsPanel), typeof(AchivementPanel3D),
		typeof(SKUAwardPanel), typeof(DebugMenu)
	};

	// The objects a scene (by its view class) holds beside its root, which the game finds by type or
	// name: "Parent/Child" nests one under another, "name:Class" names one (a second class on a
	// name adds to that object). A camera placed here is the scene's main camera; a field named
	// like a placed object is wired to it.
	static readonly Dictionary<string, string[]> sceneObjects = new Dictionary<string, string[]> {
		{ "Frontpage", new string[] { "UsersPanel" } },
		{ "Island", new string[] { "CameraHolder", "CameraHolder/Camera", "ActivityArea", "ActivityArea/IslandMesh", "ActivityArea/IslandMesh:MeshCollider",
			"ActivityArea/NoBuildMesh", "ActivityArea/NoBuildMesh:MeshCollider", "microbuild:BuildSlot" } },
		{ "ModelBuilder", new string[] { "CameraHolder", "CameraHolder:Camera", "renderTargetPlane:MeshRenderer", "renderTargetPlaneTargetObj:MeshRenderer" } }
	};

	// The values scenes hold beyond blank placeholders ("Class.field" or "object.field"): the
	// loader's brick and vehicles, and the island's micro build slot.
	static readonly Dictionary<string, object> sceneValues = new Dictionary<string, object> {
		{ "LoaderPanel3D.boatPrefab", "Prefabs/LoaderVehicles/Boat" },
		{ "LoaderPanel3D.planePrefab", "Prefabs/LoaderVehicles/Plane" },
		{ "LoadingBrickSwapper.availableBricks", new string[] { "Brick" } },
		{ "microbuild.id", Config.MICROBUILDSLOT_NAME }
	};

	const int placeholderDepth = 3;

	// The component classes of the game and the engine, which scenes and tests name.
	static readonly Type[] componentTypes = typeof(MainGui).Assembly.GetTypes().Concat(typeof(Camera).Assembly.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t)).ToArray();

	// Raised with the scene's name and root before the root wakes (tests add a scene's content here).
	public event Action<string, GameObject> Placing;

	XDocument sitemap;
	List<Component> placed = new List<Component>();
	public bool frontpageStarted;

	public Player(string dataPath)
	{
		Engine.DataPath = dataPath;
		sitemap = XDocument.Load(Path.Combine(Engine.ResourcesPath, "Data/Sitemap/sitemap.xml"));
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void Open()
	{
		SceneManager.LoadScene("Bootstrap");
		ApplicationFacade.Instance.RegisterMediator(new StartWatch(this));
	}

	// Runs frames until done() holds or the bound is reached; tells whether done() holds.
	public bool RunUntil(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			Engine.Frame();
		}
		return done();
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		placed.Clear();
		if (scene.name == "Bootstrap")
		{
			GameObject gui = new GameObject("MainGui");
			gui.SetActive(false);
			gui.AddComponent<MainGui>();
			foreach (Type panel in guiPanels)
			{
				Child(panel.Name, gui.transform).AddComponent(panel);
			}
			Child("GuiCamera3D", gui.transform).AddComponent<Camera>();
			if (Placing != null)
			{
				Placing(scene.name, gui);
			}
			Activate(gui);
			return;
		}
		XElement node = sitemap.Root.Descendants("scene").FirstOrDefault(s => (string)s.Attribute("scene-name") == scene.name);
		if (node == null)
		{
			return;
		}
		GameObject root = new GameObject((string)node.Attribute("root-name"));
		root.SetActive(false);
		string viewClass = (string)node.Attribute("view-class");
		root.AddComponent(ComponentType(viewClass));
		string[] objects;
		if (sceneObjects.TryGetValue(viewClass, out objects))
		{
			foreach (string path in objects)
			{
				int slash = path.LastIndexOf('/');
				Transform parent = slash < 0 ? root.transform : root.transform.Find(path.Substring(0, slash));
				string[] name = path.Substring(slash + 1).Split(':');
				Transform existing = parent.Find(name[0]);
				GameObject go = existing != null ? existing.gameObject : Child(name[0], parent);
				Type type = ComponentType(name[name.Length - 1]);
				placed.Add(go.AddComponent(type));
				if (type == typeof(Camera))
				{
					go.tag = "MainCamera";
				}
			}
		}
		if (Placing != null)
		{
			Placing(scene.name, root);
		}
		Activate(root);
	}

	// Wires the blank placeholders a scene would hold, then wakes the object as the engine does.
	void Activate(GameObject go)
	{
		foreach (MonoBehaviour c in go.GetComponentsInChildren<MonoBehaviour>(true))
		{
			Wire(c, go, placeholderDepth);
		}
		go.SetActive(true);
	}

	// Each empty serialized field the inspector shows gets the object that the scene holds, else a blank placeholder.
	void Wire(Component c, GameObject root, int depth)
	{
		for (Type t = c.GetType(); typeof(MonoBehaviour).IsAssignableFrom(t) && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsDefined(typeof(HideInInspector), false) && f.GetValue(c) == null)
				{
					object value;
					if (!sceneValues.TryGetValue(t.Name + "." + f.Name, out value) && !sceneValues.TryGetValue(c.name + "." + f.Name, out value))
					{
						value = Placeholder(f.FieldType, f.Name, c.transform, root, depth);
					}
					if (value != null)
					{
						f.SetValue(c, value);
					}
				}
			}
		}
	}

	object Placeholder(Type type, string name, Transform parent, GameObject root, int depth)
	{
		if (type == typeof(string))
		{
			return string.Empty;
		}
		if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
		{
			Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			object one = typeof(UnityEngine.Object).IsAssignableFrom(element) ? Placeholder(element, name, parent, root, depth) : null;
			IList list = type.IsArray ? (IList)Array.CreateInstance(element, one != null ? 1 : 0) : (IList)Activator.CreateInstance(type);
			if (one != null && type.IsArray) list[0] = one;
			else if (one != null) list.Add(one);
			return list;
		}
		if (depth == 0 || type.IsAbstract || !typeof(UnityEngine.Object).IsAssignableFrom(type))
		{
			return null;
		}
		Component existing = placed.FirstOrDefault(p => p.name == name) ?? placed.FirstOrDefault(type.IsInstanceOfType);
		if (existing != null && (type == typeof(GameObject) || type == typeof(Transform) || type.IsInstanceOfType(existing)))
		{
			return type == typeof(GameObject) ? existing.gameObject : type == typeof(Transform) ? existing.transform : (object)existing;
		}
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject child = Child(name, parent);
			if (type == typeof(GameObject) || type == typeof(Transform))
			{
				return type == typeof(GameObject) ? (object)child : child.transform;
			}
			Component component = child.AddComponent(type);
			Wire(component, root, depth - 1);
			return component;
		}
		UnityEngine.Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (UnityEngine.Object)Activator.CreateInstance(type);
		asset.name = name;
		return asset;
	}

	public static Type ComponentType(string name)
	{
		return componentTypes.First(t => t.Name == name);
	}

	// A new object under an inactive parent, so that nothing wakes before it is wired.
	static GameObject Child(string name, Transform parent)
	{
		GameObject child = new GameObject(name);
		child.SetActive(false);
		child.transform.SetParent(parent);
		child.SetActive(true);
		return child;
	}

	// Notes when the front page has started ("onSceneStart" in the Frontpage scene).
	class StartWatch : Mediator
	{
		Player player;

		public StartWatch(Player player) : base("PlayerStartWatch", null)
		{
			this.player = player;
		}

		public override IList<string> ListNotificationInterests()
		{
			return new List<string> { "onSceneStart" };
		}

		public override void HandleNotification(INotification note)
		{
			if (Facade.RetrieveProxy<model.NavigationProxy>().GetCurrentScene() == Config.STARTUP_SCENE)
			{
				player.frontpageStarted = true;
			}
		}
	}
}
