// Stand-in for UnityEngine.SerializeField (marks a private field as serialized; Instantiate copies it).
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute
	{
	}
}
