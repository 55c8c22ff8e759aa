using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Random picks and shuffles on UnityEngine.Random, so they follow the engine's random state.
/// </summary>
public static class RandomExtensions
{
	/// <summary>
	/// A uniformly chosen element. Throws InvalidOperationException on an empty sequence.
	/// </summary>
	public static T RandomElement<T>(this IEnumerable<T> source)
	{
		List<T> items = source.ToList();
		if (items.Count == 0)
		{
			throw new InvalidOperationException("RandomElement of an empty sequence");
		}
		return items[UnityEngine.Random.Range(0, items.Count)];
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
