/// <summary>
/// The island view modes. NONE is the zero value, so a fresh island starts with no area or slot
/// chosen.
/// </summary>
public class IslandEnum
{
	public enum MODE { NONE, OVERVIEW, AREA, MODEL, EDIT }
}
