// Stand-in for the LEGO Core SDK entry point (plain: nothing is fetched, signed in or shown on screen).
using System;
using LEGO.CoreSDK.Legal;

namespace LEGO.CoreSDK
{
	public static class LEGOSDK
	{
		private static ApplicationConfigurationService applicationConfigurationService = new ApplicationConfigurationService();
		private static LogService log = new LogService();
		private static PolicyService policies = new PolicyService();

		// The configuration given to Initialize; null before it.
		internal static CoreConfiguration Configuration { get; private set; }

		// Keeps the configuration; its URL is never fetched: each start answers the local configuration.
		public static void Initialize(Action<CoreConfiguration> configure)
		{
			applicationConfigurationService = new ApplicationConfigurationService();
			CoreConfiguration configuration = new CoreConfiguration();
			if (configure != null) configure(configuration);
			Configuration = configuration;
		}

		public static ApplicationConfigurationService ApplicationConfigurationService
		{
			get { return applicationConfigurationService; }
		}

		public static LogService Log
		{
			get { return log; }
		}

		public static PolicyService Policies
		{
			get { return policies; }
		}
	}
}
