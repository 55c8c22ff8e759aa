using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using PureMVC.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using view.components.frontpage;

// The game and the engine keep their state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Starts the game as the player does, each time in a fresh state and a new data folder.
	/// </summary>
	public class GameRun
	{
		public Player player;
		public string dataPath;
		public List<string> exceptions = new List<string>();
		public List<INotification> notes = new List<INotification>();

		// placing: adds a scene's content (scene name, root) before the root wakes.
		public static GameRun Start(string dataPath = null, Action<string, GameObject> placing = null)
		{
			GameRun run = Fresh(dataPath);
			if (placing != null)
			{
				run.player.Placing += placing;
			}
			run.player.Open();
			run.facade.RegisterMediator(new NoteRecorder(run.notes));
			Assert.True(run.RunUntil(() => run.player.frontpageStarted), "the front page did not start");
			return run;
		}

		// A fresh engine and game, and a player on the data folder (a new one by default), with
		// no scene opened yet.
		public static GameRun Fresh(string dataPath = null)
		{
			Engine.Reset();
			ResetStatics();
			// The same draws in every run.
			UnityEngine.Random.InitState(0);
			GameRun run = new GameRun();
			run.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Application.logMessageReceived += (condition, stackTrace, type) => {
				if (type == LogType.Exception)
				{
					run.exceptions.Add(condition + "\n" + stackTrace);
				}
			};
			run.player = new Player(run.dataPath);
			return run;
		}

		public IFacade facade
		{
			get { return ApplicationFacade.Instance; }
		}

		public T Proxy<T>() where T : class
		{
			return facade.RetrieveProxy<T>();
		}

		// The scene content that is not written (README): the template children the panels look up.
		static readonly string[] sceneContentMissing = {
			"BlueprintPanel.SetupBlueprintButtonTemplate", "AchivementPanel.Awake", "DebugMenu.CreateButton",
			"MapPanel.Awake", "IslandPanel.Awake", "IslandPanel.MakeCopy"
		};

		public void AssertOnlySceneContentExceptions()
		{
			Assert.All(exceptions, e => Assert.Contains(sceneContentMissing, m => e.Contains(m)));
		}

		// The bodies of the notifications of that name sent since the game started.
		public List<object> Sent(string name)
		{
			return notes.Where(n => n.Name == name).Select(n => n.Body).ToList();
		}

		public bool RunUntil(Func<bool> done, int maxFrames = 600)
		{
			return player.RunUntil(done, maxFrames);
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Engine.Frame();
			}
		}

		// Runs until the scene that the action opens has started.
		public void Opens(Action action)
		{
			int started = Sent("onSceneStart").Count;
			action();
			Assert.True(RunUntil(() => Sent("onSceneStart").Count > started));
		}

		// A tap on the front page's play button.
		public void PressPlay()
		{
			Get<Button>(UnityEngine.Object.FindObjectOfType<Frontpage>(), "_playButton").onClick.Invoke();
		}

		// Runs f as on a machine set to the language named.
		public static T InCulture<T>(string name, Func<T> f)
		{
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
			try
			{
				return f();
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		// A field of an object by name, private ones too.
		public static T Get<T>(object target, string field)
		{
			return (T)Field(target, field).GetValue(target);
		}

		public static void Set(object target, string field, object value)
		{
			Field(target, field).SetValue(target, value);
		}

		public static FieldInfo Field(object target, string field)
		{
			return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		}

		// A new child object (scene content placed before its root wakes).
		public static GameObject Child(string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent);
			return go;
		}

		// Keeps every notification the facade's constants name.
		class NoteRecorder : PureMVC.Patterns.Mediator
		{
			List<INotification> notes;

			public NoteRecorder(List<INotification> notes) : base("TestNoteRecorder", null)
			{
				this.notes = notes;
			}

			public override IList<string> ListNotificationInterests()
			{
				return typeof(ApplicationFacade).GetFields().Where(f => f.IsLiteral).Select(f => (string)f.GetValue(null)).ToList();
			}

			public override void HandleNotification(INotification note)
			{
				notes.Add(note);
			}
		}

		static List<KeyValuePair<FieldInfo, object>> initialStatics;

		// Every static of the game and the engine back to its value in a new process.
		static void ResetStatics()
		{
			if (initialStatics == null)
			{
				initialStatics = new List<KeyValuePair<FieldInfo, object>>();
				foreach (Type type in typeof(Main).Assembly.GetTypes().Concat(typeof(Engine).Assembly.GetTypes()))
				{
					if (type.IsGenericTypeDefinition)
					{
						continue;
					}
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsLiteral && !f.IsInitOnly)
						{
							initialStatics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
						}
					}
				}
			}
			foreach (KeyValuePair<FieldInfo, object> initial in initialStatics)
			{
				initial.Key.SetValue(null, initial.Value);
			}
		}
	}
}
