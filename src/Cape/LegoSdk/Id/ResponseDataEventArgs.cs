/*
 * Event arguments wrapping one settable ResponseData instance.
 */
using System;

namespace Cape.LegoSdk.Id
{
	public class ResponseDataEventArgs : EventArgs
	{
		public ResponseDataEventArgs(ResponseData response)
		{
			this.Data = response;
		}

		public ResponseData Data { get; set; }
	}
}
