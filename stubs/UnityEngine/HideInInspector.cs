// Stand-in for UnityEngine.HideInInspector (editor-only marker).
using System;

namespace UnityEngine
{
	public sealed class HideInInspector : Attribute
	{
	}
}
