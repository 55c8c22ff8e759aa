/*
 * Forwards IAlert calls to Implementation, which must be assigned before Show or Close is called.
 */
using LEGO.CoreSDK;

namespace Cape.LegoSdk.Core.View
{
	public class LegoSdkAlertViewProxy : IAlert
	{
		public IAlert Implementation { private get; set; }

		public void Show(string title, string message)
		{
			this.Implementation.Show(title, message);
		}

		public void Close()
		{
			this.Implementation.Close();
		}
	}
}
