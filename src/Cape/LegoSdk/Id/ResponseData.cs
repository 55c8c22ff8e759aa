namespace Cape.LegoSdk.Id
{
	/// <summary>
	/// The reply envelope of the LEGO ID web service (see LegoIdSdkDummyData).
	/// </summary>
	public class ResponseData
	{
		public bool Success { get; set; }

		public string Message { get; set; }

		public object Data { get; set; }
	}
}
