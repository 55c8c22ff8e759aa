// Stand-in for UnityEngine.LayerMask (plain engine stand-in; layers are numbered by name on first use).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};
		static int nextUserLayer = 8;

		// The project's own layer names get the user layers 8..31 in the order they are first asked for.
		public static int NameToLayer(string layerName)
		{
			lock (layers)
			{
				int layer;
				if (layers.TryGetValue(layerName, out layer))
					return layer;
				if (string.IsNullOrEmpty(layerName) || nextUserLayer > 31)
					return -1;
				layers[layerName] = nextUserLayer;
				return nextUserLayer++;
			}
		}
	}
}
