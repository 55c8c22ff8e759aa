using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Scripts.Core;
using UnityEngine;
using view.components.gui;
using view.components.island;

namespace Game.Tests
{
	/// <summary>
	/// Test data for GameRun's placing: an island's level content as the sitemap names it (two
	/// areas, the slots, obstacles with their smash parts, decorations, exits, waypoint networks,
	/// ground colliders), and on Bootstrap the template children and wiring of the GUI panels.
	/// </summary>
	public static class IslandScene
	{
		public static void Place(string sceneName, GameObject root)
		{
			if (sceneName == "Bootstrap")
			{
				PlaceGui(root);
				return;
			}
			XElement sitemap = XDocument.Load(Path.Combine(Engine.ResourcesPath, "Data/Sitemap/sitemap.xml")).Root;
			XElement island = sitemap.Descendants("island").FirstOrDefault(i => (string)i.Attribute("id") == sceneName);
			if (island != null)
			{
				// Built when the root wakes, after the player has wired the scene, so that the
				// slots' and obstacles' model fields stay empty.
				root.AddComponent<Content>().island = island;
				// One placement marker over both areas (the player places the meshes' colliders).
				root.transform.Find("ActivityArea").gameObject.AddComponent<BoxCollider>().size = new Vector3(380, 20, 180);
				// The empty lot base plates carry a LODModel.
				for (int i = 1; i <= 8; i++)
				{
					GameObject lot = Resources.Load<GameObject>("Prefabs/BasePlates/EmptyLot_" + i);
					if (lot.GetComponent<LODModel>() == null)
					{
						lot.AddComponent<LODModel>();
					}
				}
			}
		}

		// Slots sit in the "west" area, obstacles, decorations and exits in the "east" one.
		class Content : MonoBehaviour
		{
			internal XElement island;

			void Awake()
			{
				Transform west = Area("west", -100);
				Transform east = Area("east", 100);
				Row<BuildSlot>("buildslot", west, 0);
				Row<Obstacle>("obstacle", east, -30);
				Row<Decoration>("decoration", east, 0);
				Row<IslandExit>("exit", east, 30);
				// Each obstacle breaks apart in two parts.
				foreach (Obstacle o in GetComponentsInChildren<Obstacle>())
				{
					Transform parts = Make<ObstacleAnimation>("Parts", o.transform, Vector3.zero).transform;
					Child("a", parts, Vector3.left).SetActive(true);
					Child("b", parts, Vector3.right).SetActive(true);
				}
				// A network per route network, its waypoints all connected to each other.
				foreach (IGrouping<string, XElement> routes in island.Descendants("route").GroupBy(r => (string)r.Attribute("network")))
				{
					GameObject network = Child(routes.Key, transform, new Vector3(0, 20, 0));
					network.AddComponent<RoadNetwork>().id = routes.Key;
					string[] ids = routes.SelectMany(r => new[] { (string)r.Attribute("start"), (string)r.Attribute("end") }).Distinct().ToArray();
					GameObject[] points = ids.Select((id, i) => Child(id, network.transform, new Vector3(-60 + 120 * i / ids.Length, 0, 60))).ToArray();
					for (int i = 0; i < points.Length; i++)
					{
						WayPoint w = points[i].AddComponent<WayPoint>();
						w.id = ids[i];
						w.connections = points.Where(p => p != points[i]).ToArray();
					}
					foreach (GameObject p in points)
					{
						p.SetActive(true);
					}
					network.SetActive(true);
				}
				// The island's legacy bubble panel: its build and clear bubble templates.
				IngamePanel ingame = GetComponentInChildren<IngamePanel>(true);
				foreach (string name in new[] { "buildHereBubble", "clearBubbleBunny", "clearBubbleDigger", "clearBubbleMech" })
				{
					GameObject template = GameRun.Get<GameObject>(ingame, name);
					template.AddComponent<UIWidget>();
					template.AddComponent<BuildButton>();
				}
				Make<UISprite>("BuildCategory", GameRun.Get<GameObject>(ingame, "buildHereBubble").transform, Vector3.zero);
			}

			// One object per element of the island's list (the micro build slot is the player's).
			void Row<T>(string element, Transform area, float z) where T : Component
			{
				int n = 0;
				foreach (XElement e in island.Descendants(element).Where(e => e.Parent.Name == element + "s" && (string)e.Attribute("id") != Config.MICROBUILDSLOT_NAME))
				{
					T c = Make<T>((string)e.Attribute("id"), area, new Vector3(-40 + 20 * n++, 0, z));
					typeof(T).GetField("id").SetValue(c, c.name);
				}
			}

			Transform Area(string id, float x)
			{
				GameObject go = Child(id, transform, new Vector3(x, 0, 0));
				go.AddComponent<IslandArea>().id = id;
				go.AddComponent<BoxCollider>().size = new Vector3(180, 20, 180);
				go.SetActive(true);
				return go.transform;
			}

			static T Make<T>(string name, Transform parent, Vector3 pos) where T : Component
			{
				GameObject go = Child(name, parent, pos);
				T c = go.AddComponent<T>();
				go.SetActive(true);
				return c;
			}
		}

		// An inactive child at a local position; the caller activates it once its fields are set.
		static GameObject Child(string name, Transform parent, Vector3 pos)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(parent);
			go.transform.localPosition = pos;
			return go;
		}

		// The GUI panels' content: "Panel>path/to/child:Type,Type" adds a child carrying those
		// components under the panel; "Panel.field=path" wires a serialized field to it (a path
		// from the GUI root when it starts with "/"). The player wires what these hold.
		static readonly string[] gui = {
			"IslandPanel>:UIWidget", "IslandPanel>RewardBubble:UIWidget,BuildButton", "IslandPanel>BuildHereBubble:UIWidget,BuildButton",
			"IslandPanel>BuildHereBubble/BuildCategory:UISprite", "IslandPanel>RepairBubble:UIWidget,BuildButton",
			"IslandPanel>ClearBubbleLocked:UIWidget,BuildButton", "IslandPanel>ClearBubbleBunny:UIWidget,BuildButton",
			"IslandPanel>ClearBubbleDigger:UIWidget,BuildButton", "IslandPanel>ClearBubbleMech:UIWidget,BuildButton",
			"IslandPanel>ClearBubbleSmall:UIWidget,BuildButton", "IslandPanel>BuildBubble:UIWidget,BuildButton",
			"IslandPanel>AttentionBubble:UIWidget,BuildButton", "IslandPanel>HappyBubble:UIWidget,BuildButton",
			"IslandPanel>ClearBubbleMissionBunny:UIWidget,BuildButton", "IslandPanel>ClearBubbleMissionDigger:UIWidget,BuildButton",
			"IslandPanel>ClearBubbleMissionMech:UIWidget,BuildButton", "IslandPanel>ExitBubble:UIWidget,ExitButton",
			"IslandPanel.exitBubble=ExitBubble", "IslandPanel>RewardWindow:UIWidget,SKUAwardItem", "IslandPanel.rewardMicroBuildWindow=RewardWindow",
			"MicroBuildPanel>HappyBubble:UIWidget,BuildButton", "MicroBuildPanel>AttentionBubble:UIWidget,BuildButton",
			"MicroBuildPanel.happyBubbleOriginal=HappyBubble", "MicroBuildPanel.attentionBubbleOriginal=AttentionBubble",
			"MapPanel>Map:UIWidget", "MapPanel>Map/MapSprite:UISprite", "MapPanel>SwitchButton:UIWidget,BuildButton",
			"MapPanel>CloseButton:UIWidget,BuildButton", "MapPanel.map=Map", "MapPanel.switchButton=SwitchButton", "MapPanel.closeButton=CloseButton",
			"BlueprintPanel>Blueprint:UIWidget,BuildButton", "BlueprintPanel>Blueprint/BlueprintBg:UIWidget",
			"BlueprintPanel>Window:UIWidget,DepthSort", "BlueprintPanel>Window/ButtonClose:UIWidget", "BlueprintPanel>Window/BgMain:UIWidget",
			"BlueprintPanel>Window/MicrobuildLogo:UIWidget", "BlueprintPanel>Window/BlueprintLogo:UIWidget",
			"BlueprintPanel>Window/ScrollForeground:UIWidget", "BlueprintPanel>Window/Tabs:UIWidget",
			"BlueprintPanel>Window/Scroll:UIScrollView", "BlueprintPanel>Window/Scroll/Drag:UIDragScrollView",
			"BlueprintPanel>Window/Scroll/Drag/Hit:BoxCollider", "BlueprintPanel>Reward:UIWidget,DepthSort",
			"BlueprintPanel>Reward/Blueprint:UIWidget", "BlueprintPanel.blueprintOriginal=Blueprint", "BlueprintPanel.window=Window",
			"BlueprintPanel.rewardWindow=Reward", "BlueprintPanel.rewardBlueprint=Reward/Blueprint",
			"AchivementPanel>AchivementHolder:UIWidget", "AchivementPanel>AchivementHolder/Label:UILabel",
			"DebugMenu>Button:UIButton", "DebugMenu>Button/Label:UILabel", "DebugMenu._button=Button",
			"BackPanel.modelInfoPanel=/ModelInfoPanel"
		};

		static void PlaceGui(GameObject root)
		{
			List<string> lines = gui.ToList();
			foreach (string island in SceneNames.ALL_ISLANDS)
			{
				lines.Add("MapPanel>Map/" + island + "_button:UIWidget,BuildButton");
				lines.Add("MapPanel>Map/" + island + "_cloud:UIWidget");
				lines.Add("MapPanel>Map/" + island + "_path:UIWidget");
			}
			foreach (string tab in new[] { "ButtonBuilding", "ButtonCreature", "ButtonVehicle" })
			{
				lines.Add("BlueprintPanel>Window/Tabs/" + tab + ":UIWidget,BlueprintTab");
				lines.AddRange(new[] { "Selected", "Deselected", "Sprite" }.Select(w => "BlueprintPanel>Window/Tabs/" + tab + "/" + w + ":UIWidget"));
			}
			lines.AddRange(new[] { "3in1", "bricks", "buildings", "vehicles", "creatures", "microbuilds" }.Select(w => "AchivementPanel>AchivementHolder/" + w + ":UIWidget"));
			foreach (string line in lines)
			{
				Transform panel = root.transform.Find(line.Substring(0, line.IndexOfAny(new[] { '>', '.' })));
				string[] part = line.Substring(panel.name.Length + 1).Split(':', '=');
				if (line[panel.name.Length] == '.')
				{
					Component owner = panel.GetComponent(Player.ComponentType(panel.name));
					FieldInfo f = GameRun.Field(owner, part[0]);
					GameObject go = (part[1].StartsWith("/") ? root.transform.Find(part[1].Substring(1)) : panel.Find(part[1])).gameObject;
					f.SetValue(owner, f.FieldType == typeof(GameObject) ? (object)go : go.GetComponent(f.FieldType));
					continue;
				}
				Transform at = panel;
				foreach (string name in part[0].Split('/').Where(n => n != ""))
				{
					at = at.Find(name) ?? Child(name, at, Vector3.zero).transform;
					at.gameObject.SetActive(true);
				}
				foreach (string type in part[1].Split(','))
				{
					at.gameObject.AddComponent(Player.ComponentType(type));
				}
			}
			foreach (string island in SceneNames.ALL_ISLANDS)
			{
				root.transform.Find("MapPanel/Map/" + island + "_button").GetComponent<BuildButton>().id = island;
			}
		}
	}
}
