// Stand-in for the LEGO Core SDK parental gate (VPC) types; nothing is shown.
namespace LEGO.CoreSDK.VPC
{
	public interface IParentalGateView
	{
		void Show(ParentalGateModel model);
		void Cancel();
	}

	// Type only.
	public class ParentalGateModel
	{
	}
}
