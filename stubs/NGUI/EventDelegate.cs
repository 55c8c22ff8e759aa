// Stand-in for NGUI's EventDelegate (plain GUI stand-in; a callback kept in a list and run on Execute).
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private Callback callback;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	// Replaces whatever the list held.
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].callback != null)
				list[i].callback();
		}
	}
}
