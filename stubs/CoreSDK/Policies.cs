// Stand-in for the LEGO Core SDK legal policies (cookie, privacy, terms): logged, and open as a popup until closed; a configured view is handed the show.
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

		// A null type shows all policies. The popup, a PolicyBehaviour, exists until it is closed:
		// by a configured PolicyView's completion, or by Close (the SDK's own popup has no other).
		public void Show(Action onClosed, PolicyType? policyType)
		{
			Debug.Log("[LEGOSDK] Showing policies: " + (policyType.HasValue ? policyType.Value.ToString() : "all"));
			Close();
			openClosed = onClosed;
			openObject = new GameObject("PolicyBehaviour");
			openObject.AddComponent<PolicyBehaviour>();
			IPolicyView view = LEGOSDK.Configuration != null ? LEGOSDK.Configuration.PolicyView : null;
			if (view == null)
			{
				return;
			}
			openView = view;
			Locale locale = new Locale();
			view.Show(delegate(Locale l) { return new LegalPolicies(); }, locale, new Locale[] { locale }, policyType, Closed);
		}

		// Not in the SDK: closes the open policy popup, as its close button would (tests).
		public void Close()
		{
			IPolicyView view = openView;
			Closed();
			if (view != null) view.Close();
		}

		private void Closed()
		{
			if (openObject == null) return;
			Action onClosed = openClosed;
			UnityEngine.Object.Destroy(openObject);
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
