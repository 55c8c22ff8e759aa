/*
 * Forwards IPolicyView calls to an Implementation that is created from T during construction and
 * can be replaced later through its setter.
 */
using LEGO.CoreSDK;
using LEGO.CoreSDK.Legal;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cape.LegoSdk.Core.View
{
	public class LegoSdkPolicyViewProxy<T> : IPolicyView where T : new()
	{
		public LegoSdkPolicyViewProxy()
		{
			// Throws InvalidCastException during construction if T does not implement IPolicyView.
			this.Implementation = (IPolicyView)new T();
		}

		public IPolicyView Implementation { private get; set; }

		public void Show(Func<Locale, LegalPolicies> getPolicies, Locale currentLocale, IEnumerable<Locale> supportedLocales, PolicyType? policyType, Action completionHandler)
		{
			this.Implementation.Show(getPolicies, currentLocale, supportedLocales, policyType, completionHandler);
		}

		public void Close()
		{
			this.Implementation.Close();
		}
	}
}
