/*
 * Decides whether the device is online in two steps: Unity's reachability must report carrier data
 * or local network, and then a fixed web page must open within the given timeout. Any exception
 * from the request, including a timeout, counts as offline and is logged.
 */
using System;
using System.Net;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Cape.LegoSdk.Utils
{
	public class NetworkUtils
	{
		private class MyWebClient : WebClient
		{
			private int _timeout;

			public MyWebClient(int timeout)
			{
				this._timeout = timeout;
			}

			protected override WebRequest GetWebRequest(Uri uri)
			{
				WebRequest result = base.GetWebRequest(uri);
				// WebClient has no timeout setting of its own, so the value is applied to each
				// request it creates; WebRequest.Timeout is in milliseconds.
				result.Timeout = this._timeout;
				return result;
			}
		}

		public static bool HasNetworkConnection(int timeout)
		{
			bool isReachableByCarrierData = (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork);
			bool isReachableByWifi = (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork);
			if (isReachableByCarrierData || isReachableByWifi)
			{
				if (CanLoadWebPage(timeout))
				{
					Debug.Log("Internet connection : OK");
					return true;
				}
			}
			Debug.LogWarning("Internet connection : NONE");
			return false;
		}

		private static bool CanLoadWebPage(int timeout)
		{
			bool canLoadWeb = true;
			try
			{
				using (MyWebClient myWebClient = new MyWebClient(timeout))
				{
					using (myWebClient.OpenRead("http://www.google.com"))
					{
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogWarning(ex);
				canLoadWeb = false;
			}
			return canLoadWeb;
		}
	}
}
