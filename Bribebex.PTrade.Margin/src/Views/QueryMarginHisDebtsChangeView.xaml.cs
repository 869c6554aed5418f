/*
 * WPF user control whose code-behind only loads the layout declared in its XAML.
 */
using System.Windows.Controls;
using System.Windows;

namespace Bribebex.PTrade.Margin.Views
{
    public partial class QueryMarginHisDebtsChangeView : UserControl
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QueryMarginHisDebtsChangeView()
        {
            // Without this call the control shows nothing.
            this.InitializeComponent();
        }
    }
}
