// Stand-in for LEGO.CoreSDK.CoreConfiguration (what the app hands to LEGOSDK.Initialize).
using LEGO.CoreSDK.Legal;
using LEGO.CoreSDK.VPC;

namespace LEGO.CoreSDK
{
	public class CoreConfiguration
	{
		public string ApplicationConfigurationURL { get; set; }
		public string[] SupportedLocales { get; set; }
		public string FallbackLocale { get; set; }

		// Views the SDK shows through; a policy is shown through PolicyView when one is set.
		public IPolicyView PolicyView { get; set; }
		public IAlert AlertView { get; set; }
		public IParentalGateView ParentalGateView { get; set; }
	}

	public interface IAlert
	{
		void Show(string title, string message);
		void Close();
	}

	// Type only.
	public class Locale
	{
	}
}
