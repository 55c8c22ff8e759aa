// Stand-in for UnityEngine.Object (plain engine stand-in: names, destroyed-is-null, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = "";
		internal bool wasDestroyed;

		public string name
		{
			get { return GetObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string GetObjectName()
		{
			return objectName;
		}

		internal virtual void SetObjectName(string value)
		{
			objectName = value;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null))
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.wasDestroyed;
			bool bNull = ReferenceEquals(b, null) || b.wasDestroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return exists != null;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null))
			{
				Engine.ScheduleDestroy(obj, Time.time + t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null && !go.isAsset)
			{
				// A child object here moves its whole root hierarchy to the kept scene and logs
				// nothing. Unity instead warns that DontDestroyOnLoad only works for root
				// GameObjects or for components on root GameObjects.
				go.transform.Root().gameObject.SetScene(Engine.KeptScene);
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			// Only components are collected here, so asking for GameObject gives an empty array.
			// Unity returns the active GameObjects for that type.
			foreach (GameObject go in Engine.objects)
			{
				if (go.wasDestroyed || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (c is T)
					{
						found.Add((T)(Object)c);
					}
				}
			}
			return found.ToArray();
		}

		// Deep copy: a GameObject (or a component's GameObject) with its hierarchy, or a plain asset.
		private static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Component comp = original as Component;
			GameObject go = comp != null ? comp.gameObject : original as GameObject;
			if (go == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root = GameObject.CloneTree(go, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map, 0);
					if (pair.Key is Behaviour)
					{
						((Behaviour)pair.Value).enabledFlag = ((Behaviour)pair.Key).enabledFlag;
					}
				}
			}
			root.name = go.name + "(Clone)";
			if (setPose)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			root.Register(Engine.ActiveScene);
			if (root.activeInHierarchy)
			{
				root.ActivateTree();
			}
			return comp != null ? map[comp] : root;
		}

		// Copies instance fields below the engine base classes. Game classes copy what Unity would
		// serialize (public or [SerializeField]); stand-in classes copy all their fields.
		private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (engine || IsSerialized(f))
					{
						f.SetValue(to, CopyValue(f.GetValue(from), map, engine, depth));
					}
				}
			}
		}

		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
			{
				return false;
			}
			Type t = f.FieldType;
			if (t.IsArray)
			{
				t = t.GetElementType();
			}
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				t = t.GetGenericArguments()[0];
			}
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainSerializable(t);
		}

		private static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		private static object CopyValue(object v, Dictionary<Object, Object> map, bool engine, int depth)
		{
			// A null stays null in the copy here. Unity's serializer gives a null field of a
			// serializable class, array or List type a new empty instance in the clone.
			if (v == null)
			{
				return null;
			}
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string)
			{
				return v;
			}
			Array a = v as Array;
			if (a != null && a.Rank == 1)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					copy.SetValue(CopyValue(a.GetValue(i), map, engine, depth), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					copy.Add(CopyValue(item, map, engine, depth));
				}
				return copy;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
			{
				return Activator.CreateInstance(t, v);
			}
			// Plain [Serializable] objects are copied only 7 levels deep here, which is fewer than
			// Unity's serialization depth limit of 10. Deeper objects keep the same reference as
			// the original.
			if (IsPlainSerializable(t) && depth < 7 && !engine)
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return v;
		}
	}
}
