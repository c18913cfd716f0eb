// Stand-in for the TorlaVex SDK's complaint window: a plain window saying the account services are not available here.
using System.Windows;

namespace TorlaVex.AccountPay.View
{
    public class ComplainWindow : Window
    {
        public ComplainWindow()
        {
            NotAvailableWindow.Fill(this, "Complain");
        }
    }
}
