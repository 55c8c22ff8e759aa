/*
 * Settings asset read by Initialize. It holds per-platform URLs, locales, log level and view
 * components, which are checked against SDK interfaces.
 */
using LEGO.CoreSDK;
using LEGO.CoreSDK.Legal;
using LEGO.CoreSDK.VPC;
using UnityEngine;

namespace Cape.LegoSdk.Core
{
	public class LegoCoreSdkConfig : ScriptableObject
	{
		public string ApplicationConfigurationUrlAndroid;

		public string ApplicationConfigurationUrlIOS;

		public string[] SupportedLocales;

		public string FallbackLocale;

		public MonoBehaviour AlertView;

		public MonoBehaviour PolicyView;

		public MonoBehaviour ParentalGateView;

		public LogLevel LogLevel;
	}
}
