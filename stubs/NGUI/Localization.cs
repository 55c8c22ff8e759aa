// Stand-in for NGUI's Localization (plain GUI stand-in; there are no language files, so a key reads as itself).
public static class Localization
{
	public static string Get(string key)
	{
		return key;
	}
}
