// Stand-in for UnityEngine.GameObject (plain engine stand-in; no rendering).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool isAsset;
		internal Scene sceneRef;
		private bool activeSelfValue = true;
		private Transform trans;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		// An asset is a template (a loaded prefab): it is in no scene, is never found and gets no messages.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			trans = new Transform();
			trans.attachedTo = this;
			components.Add(trans);
			if (!asset)
			{
				Register(Engine.ActiveScene);
			}
		}

		public Transform transform
		{
			get { return trans; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is stored as the layer in this stub, whereas Unity accepts only layers 0 to 31
		/// and logs an error for any other value.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (isAsset || wasDestroyed || !activeSelfValue)
				{
					return false;
				}
				Transform p = trans.parentTransform;
				return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelfValue = value;
			ActiveChanged(was);
		}

		// Awake/OnEnable or OnDisable for the tree if a change made it active or inactive in hierarchy.
		internal void ActiveChanged(bool was)
		{
			bool now = activeInHierarchy;
			if (!was && now)
			{
				ActivateTree();
			}
			else if (was && !now)
			{
				DeactivateTree();
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.attachedTo = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !isAsset)
			{
				Engine.behaviours.Add(mb);
				if (activeInHierarchy)
				{
					Engine.Wake(mb);
				}
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (c.GetType().Name == type || c.GetType().FullName == type)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectInChildren(includeInactive, found);
			return found.ToArray();
		}

		private void CollectInChildren<T>(bool includeInactive, List<T> found)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			foreach (Transform child in trans.children)
			{
				child.gameObject.CollectInChildren(includeInactive, found);
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour && !c.wasDestroyed)
					{
						received |= Engine.SendMessage(c, methodName, value);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// Active objects in scenes, by name or by path from a root ("a/b").
		public static GameObject Find(string name)
		{
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			foreach (GameObject go in Engine.objects)
			{
				if (go.wasDestroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (slash < 0)
				{
					if (go.name == path)
					{
						return go;
					}
				}
				else if (ReferenceEquals(go.trans.parentTransform, null) && go.name == path.Substring(0, slash))
				{
					Transform t = go.trans.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}

		// This object and all below it, parents first.
		internal List<GameObject> GetTree()
		{
			List<GameObject> tree = new List<GameObject>();
			tree.Add(this);
			for (int i = 0; i < tree.Count; i++)
			{
				foreach (Transform child in tree[i].trans.children)
				{
					tree.Add(child.gameObject);
				}
			}
			return tree;
		}

		// Awake (once) and OnEnable for the behaviours of an object that just became active in hierarchy.
		internal void ActivateTree()
		{
			foreach (Component c in components.ToArray())
			{
				if (!activeInHierarchy)
				{
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.wasDestroyed)
				{
					Engine.Wake(mb);
				}
			}
			foreach (Transform child in trans.children.ToArray())
			{
				if (child.gameObject.activeInHierarchy)
				{
					child.gameObject.ActivateTree();
				}
			}
		}

		// OnDisable for the behaviours of an object that is no longer active in hierarchy; its coroutines stop.
		internal void DeactivateTree()
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					Engine.StopCoroutines(mb, null);
					Engine.Disable(mb);
				}
			}
			foreach (Transform child in trans.children.ToArray())
			{
				if (child.gameObject.activeSelfValue)
				{
					child.gameObject.DeactivateTree();
				}
			}
		}

		internal void Register(Scene scene)
		{
			foreach (GameObject go in GetTree())
			{
				go.isAsset = false;
				go.sceneRef = scene;
				Engine.objects.Add(go);
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour)
					{
						Engine.behaviours.Add((MonoBehaviour)c);
					}
				}
			}
		}

		internal void SetScene(Scene scene)
		{
			foreach (GameObject go in GetTree())
			{
				go.sceneRef = scene;
			}
		}

		internal static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name, true);
			copy.activeSelfValue = original.activeSelfValue;
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.trans.CopyPose(original.trans);
			map[original] = copy;
			map[original.trans] = copy.trans;
			foreach (Component c in original.components)
			{
				if (!(c is Transform))
				{
					Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc.attachedTo = copy;
					copy.components.Add(nc);
					map[c] = nc;
				}
			}
			foreach (Transform child in original.trans.children)
			{
				CloneTree(child.gameObject, map).trans.Link(copy.trans);
			}
			return copy;
		}
	}
}
