// Stand-in for the TorlaVex SDK's account helper: never signed in, membership as the account says (never VIP).
using TorlaVex.AppBase;

namespace TorlaVex.AccountPay
{
    public class AccountHelper
    {
        public static AccountHelper Instance { get; } = new AccountHelper();

        public bool IsVip => AppManager.Current.Account.User.IsVip;

        public void ShowUserInfoView(string owner)
        {
            NotAvailableWindow.Show("Account", owner);
        }
    }
}
