// Stand-in for the LEGO Core SDK remote application configuration (a local one: kill switch off, no minimum version).
using System;

namespace LEGO.CoreSDK
{
	public delegate void ApplicationConfigurationChangedEventHandler(IApplicationConfiguration configuration);

	public interface IApplicationConfiguration
	{
		bool KillSwitch { get; }
		Version Version { get; }
		JSONObject RawJson { get; }
	}

	public class ApplicationConfigurationService
	{
		public event ApplicationConfigurationChangedEventHandler ApplicationConfigurationChanged;

		internal ApplicationConfigurationService()
		{
			ApplicationConfiguration = new LocalConfiguration(false, "0.0.0");
		}

		public IApplicationConfiguration ApplicationConfiguration { get; private set; }

		// Not in the SDK: stands in for a new remote configuration arriving (tests). Replaces the
		// configuration and raises ApplicationConfigurationChanged.
		public void SetRemote(bool killSwitch, string minimumVersion)
		{
			ApplicationConfiguration = new LocalConfiguration(killSwitch, minimumVersion);
			if (ApplicationConfigurationChanged != null) ApplicationConfigurationChanged(ApplicationConfiguration);
		}

		private class LocalConfiguration : IApplicationConfiguration
		{
			private bool killSwitch;
			private JSONObject rawJson;

			// Holds every key path the app reads; the endpoints are empty.
			public LocalConfiguration(bool killSwitch, string minimumVersion)
			{
				this.killSwitch = killSwitch;
				rawJson = new JSONObject("{\"configuration\": {\"minimumversion\": \"" + minimumVersion + "\", \"experience\": \"\", "
					+ "\"endpoints\": {\"contentpromotion\": \"\", \"mediaplayer\": \"\"}, "
					+ "\"commonconfigurations\": {\"legoid\": {\"endpoints\": {\"legoidconfiguration\": \"\"}}}}}");
			}

			public bool KillSwitch
			{
				get { return killSwitch; }
			}

			public Version Version
			{
				get { return new Version(1, 0, 0); }
			}

			public JSONObject RawJson
			{
				get { return rawJson; }
			}
		}
	}
}
