/*
 * A WPF page whose PageVm is its DataContext cast to TabPageVm, or null otherwise.
 */
using System.Windows.Controls;

namespace SoltaRel.Extensions.Controls
{
    public class TabPage : Page
    {
        public TabPage()
        {
        }

        public TabPageVm? PageVm => this.DataContext as TabPageVm;
    }
}
