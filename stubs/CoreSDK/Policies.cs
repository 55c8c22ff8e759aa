// Stand-in for the LEGO Core SDK legal policies (cookie, privacy, terms): logged and shown through the configured view, if any.
using System;
using System.Collections.Generic;
using LEGO.CoreSDK.Legal.Unity;
using UnityEngine;

namespace LEGO.CoreSDK.Legal
{
	public enum PolicyType
	{
		Cookie,
		Privacy,
		Terms
	}

	public interface IPolicyView
	{
		void Show(Func<Locale, LegalPolicies> getPolicies, Locale currentLocale, IEnumerable<Locale> supportedLocales, PolicyType? policyType, Action completionHandler);
		void Close();
	}

	// Type only.
	public class LegalPolicies
	{
	}

	public class PolicyService
	{
		private IPolicyView openView;
		private GameObject openObject;
		private Action openClosed;

		// A null type shows all policies. Without a configured PolicyView the popup closes at once;
		// with one, a PolicyBehaviour exists until the view completes or Close is called.
		public void Show(Action onClosed, PolicyType? policyType)
		{
			Debug.Log("[LEGOSDK] Showing policies: " + (policyType.HasValue ? policyType.Value.ToString() : "all"));
			Close();
			IPolicyView view = LEGOSDK.Configuration != null ? LEGOSDK.Configuration.PolicyView : null;
			if (view == null)
			{
				if (onClosed != null) onClosed();
				return;
			}
			openView = view;
			openClosed = onClosed;
			openObject = new GameObject("PolicyBehaviour");
			openObject.AddComponent<PolicyBehaviour>();
			Locale locale = new Locale();
			view.Show(delegate(Locale l) { return new LegalPolicies(); }, locale, new Locale[] { locale }, policyType, Closed);
		}

		// Not in the SDK: closes the open policy popup, as its close button would (tests).
		public void Close()
		{
			IPolicyView view = openView;
			if (view == null) return;
			Closed();
			view.Close();
		}

		private void Closed()
		{
			if (openView == null) return;
			Action onClosed = openClosed;
			if (openObject != null) UnityEngine.Object.Destroy(openObject);
			openView = null;
			openObject = null;
			openClosed = null;
			Debug.Log("[LEGOSDK] Policies closed");
			if (onClosed != null) onClosed();
		}
	}
}

namespace LEGO.CoreSDK.Legal.Unity
{
	// Present in the scene while a policy popup is open.
	public class PolicyBehaviour : MonoBehaviour
	{
	}
}
