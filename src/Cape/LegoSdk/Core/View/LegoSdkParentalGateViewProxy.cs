/*
 * Forwards IParentalGateView calls to Implementation, which must be assigned before Show or Cancel
 * is called.
 */
using LEGO.CoreSDK.VPC;

namespace Cape.LegoSdk.Core.View
{
	public class LegoSdkParentalGateViewProxy : IParentalGateView
	{
		public IParentalGateView Implementation { private get; set; }

		public void Show(ParentalGateModel model)
		{
			this.Implementation.Show(model);
		}

		public void Cancel()
		{
			this.Implementation.Cancel();
		}
	}
}
