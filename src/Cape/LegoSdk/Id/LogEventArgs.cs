/*
 * Event arguments carrying one settable log message string.
 */
using System;

namespace Cape.LegoSdk.Id
{
	public class LogEventArgs : EventArgs
	{
		public LogEventArgs(string message)
		{
			this.Message = message;
		}

		public string Message { get; set; }
	}
}
