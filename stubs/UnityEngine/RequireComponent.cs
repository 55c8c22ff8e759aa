// Stand-in for UnityEngine.RequireComponent (AddComponent adds the required component first).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type required;

		public RequireComponent(Type requiredComponent)
		{
			required = requiredComponent;
		}
	}
}
