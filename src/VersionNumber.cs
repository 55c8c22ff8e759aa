/// <summary>
/// Holds build constants, and buildCount and date return the Android values on every platform.
/// vminor, vrevision and buildCountStandalone have no initializer and stay 0, so versionString
/// gives "3.0.0 b112".
/// </summary>
public static class VersionNumber
{
	public static readonly int vmajor = 3;
	public static readonly int vminor;
	public static readonly int vrevision;
	public static readonly string dateIOS = "01/23/2017 12:01:41";
	public static readonly string dateAndroid = "06/01/2017 14:17:05";
	public static readonly string dateStandalone = "12/3/2015 7:52:06 PM";
	public static readonly int buildCountIOS = 166;
	public static readonly int buildCountAndroid = 112;
	public static readonly int buildCountStandalone;

	public static int buildCount
	{
		get
		{
			return VersionNumber.buildCountAndroid;
		}
	}

	public static string date
	{
		get
		{
			return VersionNumber.dateAndroid;
		}
	}

	public static string versionString
	{
		get
		{
			return VersionNumber.vmajor + "." + VersionNumber.vminor + "." + VersionNumber.vrevision + " b" + VersionNumber.buildCount;
		}
	}
}
