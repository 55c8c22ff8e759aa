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

		// The project's own layer names get the user layers 8..31 in the order they are first asked for
		// (after the five built-in names, Count + 3 is the next free one).
		public static int NameToLayer(string layerName)
		{
			return Numbered(layers, layerName, layers.Count + 3);
		}

		// The number kept for name, else next, kept for it from now on; -1 for a blank name or past 31.
		// NavMesh numbers its areas the same way.
		internal static int Numbered(Dictionary<string, int> numbers, string name, int next)
		{
			int number;
			if (numbers.TryGetValue(name, out number))
				return number;
			if (string.IsNullOrEmpty(name) || next > 31)
				return -1;
			numbers[name] = next;
			return next;
		}
	}
}
