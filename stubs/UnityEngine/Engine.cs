// Stand-in for the engine player loop (no Unity type of this name): Engine.Frame runs one frame; paths and state for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			internal MonoBehaviour owner;
			internal MethodInfo method;
			internal float due;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<AsyncOperation> operations = new List<AsyncOperation>();
		internal static readonly Scene KeptScene = new Scene(-1, "DontDestroyOnLoad");
		internal static Scene ActiveScene = new Scene(1, "");
		internal static bool InFrame;
		private static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		private static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static int lastScene = 1;

		// Game time added by each frame.
		public static float FrameTime { get; } = 1f / 30f;

		// Application.persistentDataPath and the PlayerPrefs file.
		public static string DataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }

		// One frame: Start, Update, due Invokes and coroutines, LateUpdate, end-of-frame coroutines,
		// then due destroys and async operations.
		public static void Frame()
		{
			InFrame = true;
			try
			{
				Time.Advance();
				MonoBehaviour[] list = behaviours.ToArray();
				foreach (MonoBehaviour mb in list)
				{
					if (!mb.startCalled && mb.awakeCalled && !mb.wasDestroyed && mb.isActiveAndEnabled)
					{
						mb.startCalled = true;
						IEnumerator routine = Send(mb, "Start") as IEnumerator;
						if (routine != null)
						{
							mb.StartCoroutine(routine);
						}
					}
				}
				// This loop sends only Update and LateUpdate; FixedUpdate, which Unity also calls,
				// is never sent.
				Run(list, "Update");
				RunInvokes();
				RunCoroutines(false);
				Run(list, "LateUpdate");
				Input.EndFrame();
				RunCoroutines(true);
				RunDestroys();
				RunOperations();
				objects.RemoveAll(go => go.wasDestroyed);
				behaviours.RemoveAll(mb => mb.wasDestroyed);
			}
			finally
			{
				InFrame = false;
			}
		}

		// For tests: destroys everything (kept objects too) and clears time, scenes, caches and pending work.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (ReferenceEquals(go.transform.parentTransform, null))
				{
					DestroyNow(go);
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			operations.Clear();
			destroys.Clear();
			Time.Reset();
			lastScene = 1;
			ActiveScene = new Scene(1, "");
			PlayerPrefs.Forget();
			Resources.Forget();
			QuitRequested = false;
			InFrame = false;
			Input.Reset();
		}

		// Raises OnApplicationPause(paused) on every active behaviour.
		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", new object[] { paused });
		}

		internal static void Broadcast(string message, object[] args)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.wasDestroyed && mb.isActiveAndEnabled)
				{
					Send(mb, message, args);
				}
			}
		}

		private static void Run(MonoBehaviour[] list, string message)
		{
			foreach (MonoBehaviour mb in list)
			{
				if (mb.startCalled && !mb.wasDestroyed && mb.isActiveAndEnabled)
				{
					Send(mb, message);
				}
			}
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awakeCalled)
			{
				mb.awakeCalled = true;
				Send(mb, "Awake");
			}
			if (mb.enabledFlag && !mb.onEnableCalled && !mb.wasDestroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Send(mb, "OnEnable");
			}
		}

		// OnDisable, if OnEnable ran.
		internal static void Disable(MonoBehaviour mb)
		{
			if (mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Send(mb, "OnDisable");
			}
		}

		// Calls a message by name (public or private, declared on the class or a base class) if it exists.
		internal static object Send(Object target, string message, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), message, args.Length);
			return m == null ? null : Call(target, m, args);
		}

		// SendMessage: a method taking the value, else one taking nothing.
		internal static bool SendMessage(Component target, string message, object value)
		{
			MethodInfo m = FindMethod(target.GetType(), message, 1);
			if (m != null)
			{
				Type p = m.GetParameters()[0].ParameterType;
				if (value == null ? !p.IsValueType : p.IsInstanceOfType(value))
				{
					Call(target, m, new object[] { value });
					return true;
				}
			}
			m = FindMethod(target.GetType(), message, 0);
			if (m != null)
			{
				Call(target, m, new object[0]);
			}
			return m != null;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			(Type, string, int) key = (type, name, parameters);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		// An exception thrown by the game's code is logged and the frame goes on.
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
		{
			MethodInfo m = FindMethod(owner.GetType(), methodName, 0);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			Invocation inv = new Invocation();
			inv.owner = owner;
			inv.method = m;
			inv.due = Time.time + time;
			invokes.Add(inv);
		}

		private static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || Time.time < inv.due)
				{
					continue;
				}
				invokes.Remove(inv);
				if (inv.owner != null)
				{
					Call(inv.owner, inv.method, new object[0]);
				}
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.done && co.owner == null)
				{
					co.done = true;
				}
				if (!co.done && co.Ready(endOfFrame))
				{
					co.Step();
				}
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in coroutines)
			{
				if (ReferenceEquals(co.owner, owner) && (routine == null || co.routine == routine))
				{
					co.done = true;
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float due)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, due));
		}

		private static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> later = new List<KeyValuePair<Object, float>>();
			for (int i = 0; i < destroys.Count; i++)
			{
				if (destroys[i].Value <= Time.time)
				{
					DestroyNow(destroys[i].Key);
				}
				else
				{
					later.Add(destroys[i]);
				}
			}
			destroys = later;
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.wasDestroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
				{
					go.DeactivateTree();
				}
				foreach (GameObject g in go.GetTree())
				{
					foreach (Component gc in g.components.ToArray())
					{
						DestroyComponent(gc);
					}
					g.wasDestroyed = true;
				}
				Transform parent = go.transform.parentTransform;
				if (!ReferenceEquals(parent, null))
				{
					parent.children.Remove(go.transform);
				}
			}
			else if (c is Transform)
			{
				Debug.LogError("A Transform can't be destroyed; destroy its GameObject instead.");
			}
			else if (c != null)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.wasDestroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.wasDestroyed)
			{
				StopCoroutines(mb, null);
				invokes.RemoveAll(inv => ReferenceEquals(inv.owner, mb));
				Disable(mb);
				if (mb.awakeCalled)
				{
					Send(mb, "OnDestroy");
				}
			}
			c.wasDestroyed = true;
		}

		// Single-mode load: every root not kept goes, then the new scene is active and announced.
		internal static void LoadScene(string sceneName)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.wasDestroyed && ReferenceEquals(go.transform.parentTransform, null) && go.sceneRef.handle != KeptScene.handle)
				{
					DestroyNow(go);
				}
			}
			objects.RemoveAll(go => go.wasDestroyed);
			behaviours.RemoveAll(mb => mb.wasDestroyed);
			lastScene++;
			ActiveScene = new Scene(lastScene, sceneName);
			Time.levelLoadTime = Time.time;
			SceneManager.RaiseSceneLoaded(ActiveScene);
		}

		// Async operations finish on a later frame; a scene load first reports 0.9.
		private static void RunOperations()
		{
			foreach (AsyncOperation op in operations.ToArray())
			{
				if (Time.frameCount < op.readyFrame)
				{
					continue;
				}
				if (op.sceneName != null)
				{
					if (op.progress < 0.9f)
					{
						op.progress = 0.9f;
						op.readyFrame = Time.frameCount + 1;
						continue;
					}
					operations.Remove(op);
					LoadScene(op.sceneName);
				}
				operations.Remove(op);
				op.progress = 1f;
				op.isDone = true;
			}
		}
	}
}
