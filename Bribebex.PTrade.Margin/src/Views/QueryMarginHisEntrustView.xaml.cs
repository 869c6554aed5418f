/*
 * WPF user control code-behind whose only logic is loading its XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Margin.Views
{
    public partial class QueryMarginHisEntrustView : UserControl
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QueryMarginHisEntrustView()
        {
            // Creates the elements declared in the paired XAML.
            this.InitializeComponent();
        }
    }
}
