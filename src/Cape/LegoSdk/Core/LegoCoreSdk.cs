/*
 * Wraps the LEGO Core SDK behind a lazily created singleton that loads a settings asset, validates
 * it, starts the SDK and tracks a coarse State. Initialize has to run first. It picks the
 * platform's configuration URL, hands the asset's locales and views to the SDK and subscribes to
 * configuration changes. It then moves State to KillSwitch or Version based on the fetched
 * configuration. Later configuration changes rerun both checks in OnCoreAppConfigChanged and
 * notify ConfigurationChangedEvent listeners. The remaining getters read values from the SDK's
 * current raw configuration JSON.
 */
using LEGO;
using LEGO.CoreSDK;
using System;
using UnityEngine;

namespace Cape.LegoSdk.Core
{
	public class LegoCoreSdk
	{
		/// <summary>
		/// Created on the first read of Instance and never reset by this class.
		/// </summary>
		private static LegoCoreSdk _instance;

		/// <summary>
		/// Private, so instances come only from Instance; the state starts at None, which
		/// Initialize requires before it will do any work.
		/// </summary>
		private LegoCoreSdk()
		{
			this.State = CoreSdkState.None;
		}

		public event EventHandler<EventArgs> ConfigurationChangedEvent;

		public static LegoCoreSdk Instance
		{
			get
			{
				if (LegoCoreSdk._instance == null)
				{
					LegoCoreSdk._instance = new LegoCoreSdk();
				}
				return LegoCoreSdk._instance;
			}
		}

		/// <summary>
		/// Removes the change handler that Initialize adds; if none was added, the removal has no
		/// effect.
		/// </summary>
		~LegoCoreSdk()
		{
			LEGOSDK.ApplicationConfigurationService.ApplicationConfigurationChanged -= new ApplicationConfigurationChangedEventHandler(this.OnCoreAppConfigChanged);
		}

		public void Initialize()
		{
			// Any state ordered above None, including Initializing, KillSwitch or Version, makes
			// repeat calls return without reinitializing.
			if (this.State > CoreSdkState.None)
			{
				return;
			}
			this.State = CoreSdkState.Initializing;
			this.LogState();
			// A missing asset loads as null, which the sanity check turns into an exception; an
			// asset of another type fails this cast.
			this.SdkConfig = (LegoCoreSdkConfig)Resources.Load(@"LegoSdk/LegoCoreSdkConfig");
			// Throws on the first invalid setting, leaving State at Initializing and the SDK not
			// started.
			this.SanityCheckCoreConfig(this.SdkConfig);
			this.SetLogLevel(this.SdkConfig.LogLevel);
			// The iOS URL is the default for every platform other than Android, including the
			// editor and desktop players.
			string applicationConfigurationUrlIOS = this.SdkConfig.ApplicationConfigurationUrlIOS;
			if (Application.platform == RuntimePlatform.Android)
				applicationConfigurationUrlIOS = this.SdkConfig.ApplicationConfigurationUrlAndroid;
			// The sanity check already rejected views that lack the SDK interfaces, so these
			// as-casts give null only for view fields left unset.
			LEGOSDK.Initialize(delegate(CoreConfiguration config)
			{
				config.ApplicationConfigurationURL = applicationConfigurationUrlIOS;
				config.SupportedLocales = this.SdkConfig.SupportedLocales;
				config.FallbackLocale = this.SdkConfig.FallbackLocale;
				config.AlertView = this.SdkConfig.AlertView as IAlert;
				config.PolicyView = this.SdkConfig.PolicyView as LEGO.CoreSDK.Legal.IPolicyView;
				config.ParentalGateView = this.SdkConfig.ParentalGateView as LEGO.CoreSDK.VPC.IParentalGateView;
			});
			LEGOSDK.ApplicationConfigurationService.ApplicationConfigurationChanged += new ApplicationConfigurationChangedEventHandler(this.OnCoreAppConfigChanged);
			this.State = CoreSdkState.Initialized;
			// The version check runs after the kill-switch check, so when both apply the final
			// state is Version.
			if (this.IsKillSwitchActive())
			{
				this.State = CoreSdkState.KillSwitch;
			}
			// Passing null compares against MinimumAppVersion from the SDK's current
			// configuration.
			if (this.IsAppVersionOutDated(null))
			{
				this.State = CoreSdkState.Version;
			}
			this.LogState();
		}

		public void SetLogLevel(LogLevel level)
		{
			LEGOSDK.Log.LogLevel = level;
		}

		public void ShowAllPolicies()
		{
			LEGOSDK.Policies.Show(delegate
			{
				Debug.Log("[CapeLegoSdk] All policies popup closed");
			}, null);
		}

		public void ShowCookiePolicy()
		{
			LEGOSDK.Policies.Show(delegate
			{
				Debug.LogError("[CapeLegoSdk] Cookie policy popup closed");
			}, LEGO.CoreSDK.Legal.PolicyType.Cookie);
		}

		public void ShowPrivacyPolicy()
		{
			LEGOSDK.Policies.Show(delegate
			{
				Debug.Log("[CapeLegoSdk] Privacy policy popup closed");
			}, LEGO.CoreSDK.Legal.PolicyType.Privacy);
		}

		public void ShowTermsPolicy()
		{
			LEGOSDK.Policies.Show(delegate
			{
				Debug.Log("[CapeLegoSdk] Terms of service popup closed");
			}, LEGO.CoreSDK.Legal.PolicyType.Terms);
		}

		/// <summary>
		/// HandleError throws, so only the first problem is reported; the null check must come
		/// first because every later check dereferences the asset.
		/// </summary>
		private void SanityCheckCoreConfig(LegoCoreSdkConfig configAsset)
		{
			if (configAsset == null)
			{
				this.HandleError("[CapeLegoSdk] SDK Configuration asset is null");
			}
			if (string.IsNullOrEmpty(configAsset.ApplicationConfigurationUrlIOS))
			{
				this.HandleError("[CapeLegoSdk] No application configuration URL for iOS specified");
			}
			if (string.IsNullOrEmpty(configAsset.ApplicationConfigurationUrlAndroid))
			{
				this.HandleError("[CapeLegoSdk] No application configuration URL for Android specified");
			}
			if (configAsset.SupportedLocales == null || configAsset.SupportedLocales.Length == 0)
			{
				this.HandleError("[CapeLegoSdk] No supported locales specified");
			}
			if (string.IsNullOrEmpty(configAsset.FallbackLocale))
			{
				this.HandleError("[CapeLegoSdk] No fallback locale specified");
			}
			if (configAsset.AlertView != null && !(configAsset.AlertView is IAlert))
			{
				this.HandleError("[CapeLegoSdk] Alert view does not implement IAlert");
			}
			if (configAsset.PolicyView != null && !(configAsset.PolicyView is LEGO.CoreSDK.Legal.IPolicyView))
			{
				this.HandleError("[CapeLegoSdk] Policy view does not implement IPolicyView");
			}
			if (configAsset.ParentalGateView != null && !(configAsset.ParentalGateView is LEGO.CoreSDK.VPC.IParentalGateView))
			{
				this.HandleError("[CapeLegoSdk] Parental gate view does not implement IParentalGateView");
			}
		}

		/// <summary>
		/// Always throws, which is what makes each sanity-check failure abort initialization.
		/// </summary>
		private void HandleError(string message)
		{
			throw new Exception(message);
		}

		public void LogState()
		{
			switch (this.State)
			{
			case CoreSdkState.None:
				Debug.Log("[CapeLegoSdk] LEGO Core SDK has not started initializing");
				break;
			case CoreSdkState.Initializing:
				Debug.Log("[CapeLegoSdk] Initializing LEGO Core SDK");
				break;
			case CoreSdkState.Initialized:
				Debug.Log("[CapeLegoSdk] LEGO Core SDK initialized");
				break;
			case CoreSdkState.KillSwitch:
				Debug.Log("[CapeLegoSdk] Kill switch is on");
				break;
			case CoreSdkState.Version:
				Debug.Log("[CapeLegoSdk] App version is outdated");
				break;
			default:
				// Reached for enum values not listed above.
				Debug.Log("[CapeLegoSdk] Unknown SDK state : " + this.State);
				break;
			}
		}

		public bool IsKillSwitchActive()
		{
			return LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration.KillSwitch;
		}

		/// <summary>
		/// Builds System.Version values from three parsed parts. For example, app "3.0.0" against
		/// minimum "3.1" becomes 3.0.0 &lt; 3.1.0, so it returns true. Any exception, such as a
		/// null version string, is logged and treated as not outdated.
		/// </summary>
		public bool IsAppVersionOutDated(string version = null)
		{
			bool result;
			try
			{
				Debug.Log("[CapeLegoSdk] Current version : " + Application.version);
				Debug.Log("[CapeLegoSdk] Required version : " + this.MinimumAppVersion);
				int[] array = this.ParseVersionString(Application.version);
				Version latestVersion = new Version(array[0], array[1], array[2]);
				int[] array2 = null;
				if (version == null)
				{
					array2 = this.ParseVersionString(this.MinimumAppVersion);
				}
				else
				{
					array2 = this.ParseVersionString(version);
				}
				Version minVersion = new Version(array2[0], array2[1], array2[2]);
				if (latestVersion >= minVersion)
				{
					Debug.Log("[CapeLegoSdk] Application is up to date");
					result = false;
					return result;
				}
				Debug.Log("[CapeLegoSdk] Application is out of date");
				result = true;
				return result;
			}
			catch (Exception ex)
			{
				Debug.LogError("[CapeLegoSdk] An error occured while checking application version :\n" + ex.ToString() + "\nSkipping check...");
			}
			result = false;
			return result;
		}

		public int[] ParseVersionString(string version)
		{
			int[] array = new int[3];
			string[] array2 = version.Split(new char[]
			{
				'.'
			});
			for (int i = 0; i < 3; i++)
			{
				array[i] = 0;
				try
				{
					array[i] = Convert.ToInt32(array2[i]);
				}
				catch
				{
					string message = string.Empty;
					if (i == 0)
					{
						message = "major version";
					}
					else if (i == 1)
					{
						message = "minor version";
					}
					else
					{
						message = "revision";
					}
					Debug.LogWarningFormat("[CapeLegoSdk] Exception caught during conversion of {0}, setting to zero", new object[]
					{
						message
					});
				}
			}
			return array;
		}

		public CoreSdkState State { get; private set; }

		public LegoCoreSdkConfig SdkConfig { get; private set; }

		public string AppConfig
		{
			get
			{
				// Returns the whole configuration document as its raw JSON string.
				return LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration.RawJson.str;
			}
		}

		public Version ConfigVersion
		{
			get
			{
				return LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration.Version;
			}
		}

		public string Experience
		{
			get
			{
				// Reads configuration.experience; the getters below follow the same pattern, each
				// with its own key path.
				JSONObject jsonobject = LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration.RawJson;
				jsonobject = jsonobject["configuration"]["experience"];
				return jsonobject.str;
			}
		}

		public string MinimumAppVersion
		{
			get
			{
				JSONObject jsonobject = LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration.RawJson;
				jsonobject = jsonobject["configuration"]["minimumversion"];
				return jsonobject.str;
			}
		}

		public string LegoIdConfigurationUrl
		{
			get
			{
				JSONObject jsonobject = LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration.RawJson;
				jsonobject = jsonobject["configuration"]["commonconfigurations"]["legoid"]["endpoints"]["legoidconfiguration"];
				return jsonobject.str;
			}
		}

		public string ContentPromotion
		{
			get
			{
				JSONObject jsonobject = LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration.RawJson;
				jsonobject = jsonobject["configuration"]["endpoints"]["contentpromotion"];
				return jsonobject.str;
			}
		}

		public string Mediaplayer
		{
			get
			{
				JSONObject jsonobject = LEGOSDK.ApplicationConfigurationService.ApplicationConfiguration.RawJson;
				jsonobject = jsonobject["configuration"]["endpoints"]["mediaplayer"];
				return jsonobject.str;
			}
		}

		/// <summary>
		/// Reads the kill switch and minimum version from the config argument rather than from the
		/// service, in the same order as Initialize, so Version wins.
		/// </summary>
		public void OnCoreAppConfigChanged(IApplicationConfiguration config)
		{
			if (config.KillSwitch)
			{
				this.State = CoreSdkState.KillSwitch;
			}
			string str = config.RawJson["configuration"]["minimumversion"].str;
			if (this.IsAppVersionOutDated(str))
			{
				this.State = CoreSdkState.Version;
			}
			Debug.Log("[CapeLegoSdk] LEGO Core SDK config changed");
			this.LogState();
			// The delegate is null when nothing is subscribed; listeners receive null as
			// EventArgs.
			if (this.ConfigurationChangedEvent != null)
			{
				this.ConfigurationChangedEvent(this, null);
			}
		}
	}
}
