// Stand-in for the TorlaVex SDK's billing views: nothing can be bought, each view says so.
using TorlaVex.Tool.Enums;

namespace TorlaVex.AccountPay
{
    public class PayHelper
    {
        public static PayHelper Instance { get; } = new PayHelper();

        public void ShowVipView(string source, string description, string owner)
        {
            NotAvailableWindow.Show("VIP", source + " / " + description);
        }

        public void ShowPopUpScoreView(string source, string owner)
        {
            NotAvailableWindow.Show("VIP", source);
        }

        public void ShowPopUpView(string source, LimitedRensonEnum reason, string owner)
        {
            NotAvailableWindow.Show("VIP", source + " / " + reason);
        }
    }
}
