namespace Cape.LegoSdk.Id
{
	/// <summary>
	/// The reply envelope of the LEGO ID web service (see LegoIdSdkDummyData).
	/// </summary>
	public class ResponseData
	{
	}
}
