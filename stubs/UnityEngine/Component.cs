// Stand-in for UnityEngine.Component (plain engine stand-in: forwards to its GameObject).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject attachedTo;

		public GameObject gameObject
		{
			get { return attachedTo; }
		}

		public Transform transform
		{
			get { return attachedTo.transform; }
		}

		internal override string GetObjectName()
		{
			return ReferenceEquals(attachedTo, null) ? base.GetObjectName() : attachedTo.name;
		}

		internal override void SetObjectName(string value)
		{
			if (ReferenceEquals(attachedTo, null))
			{
				base.SetObjectName(value);
			}
			else
			{
				attachedTo.name = value;
			}
		}

		public T GetComponent<T>()
		{
			return attachedTo.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return attachedTo.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return attachedTo.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return attachedTo.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return attachedTo.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			attachedTo.SendMessage(methodName, value, options);
		}
	}
}
