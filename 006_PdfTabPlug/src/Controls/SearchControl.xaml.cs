/*
 * Search box code-behind that sets two bindings in code: the search icon's fill follows the text
 * box's border brush, and the search button sends the box's current text as its command parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;
using LantanexUI;

namespace PdfTabPlug.Controls
{
        /// <summary>
        /// SearchControl.xaml 的交互逻辑
        /// </summary>
        public partial class SearchControl : UserControl
        {

            /// <summary>
            /// Null whenever DataContext is not a SearchControlVm.
            /// </summary>
            public SearchControlVm Vm => DataContext as SearchControlVm;
            public SearchControl()
            {
                InitializeComponent();
                searchBtnIcon.SetBinding(Shape.FillProperty,new Binding("BorderBrush") { Source= searchTextBox });
                searchBtn.SetBinding(ButtonBase.CommandParameterProperty,new Binding("Text") { Source=searchTextBox});

            }
        }
}
