// Stand-in for the LEGO Core SDK log settings (the level is kept; the stand-in logs little).
namespace LEGO.CoreSDK
{
	public enum LogLevel
	{
		None,
		Error,
		Warning,
		Info,
		Verbose
	}

	public class LogService
	{
		public LogLevel LogLevel { get; set; }
	}
}
