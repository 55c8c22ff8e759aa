// Stand-in for UnityEngine.NavMesh (plain engine stand-in; no navmesh: every path is the straight line).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class NavMesh
	{
		static readonly Dictionary<string, int> areas = new Dictionary<string, int>
		{
			{ "Walkable", 0 }, { "Not Walkable", 1 }, { "Jump", 2 }
		};

		// The project's own area names get the areas 3..31 in the order they are first asked for.
		public static int GetAreaFromName(string areaName)
		{
			return LayerMask.Numbered(areas, areaName, areas.Count);
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new Vector3[] { sourcePosition, targetPosition };
			return true;
		}
	}
}
