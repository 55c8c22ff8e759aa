/// <summary>
/// The categories a build slot allows and a model fits. A slot's models-allowed list mixes these
/// names with plain model ids.
/// </summary>
public class BuildslotEnum
{
	/// <summary>
	/// NONE means "not a category name"; ANY is the default category of a model; WATER slots take
	/// boats and get no empty lot.
	/// </summary>
	public enum CATEGORY { NONE, ANY, WATER }

	/// <summary>
	/// Matching ignores letter case. Anything that is not a category name, such as a model id or
	/// null, gives NONE.
	/// </summary>
	public static CATEGORY ParseCategory(string category)
	{
		switch (category == null ? string.Empty : category.ToUpperInvariant())
		{
			case "ANY": return CATEGORY.ANY;
			case "WATER": return CATEGORY.WATER;
			default: return CATEGORY.NONE;
		}
	}
}
