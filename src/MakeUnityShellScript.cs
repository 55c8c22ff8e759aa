/*
 * Declares one public static method whose body is empty, so calling it does nothing.
 */
using UnityEditor;
using UnityEngine;

public class MakeUnityShellScript
{
	public static void WriteUnityBatch()
	{
	}
}
