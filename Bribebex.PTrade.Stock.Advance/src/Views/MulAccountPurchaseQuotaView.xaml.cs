/*
 * UserControl code-behind that only loads its XAML layout, with missing-documentation warning 1591
 * disabled for the file and restored at its end.
 */
#pragma warning disable 1591

namespace Bribebex.PTrade.Stock.Advance.Views {
    
    
    /// <summary>
    /// MulAccountPurchaseQuotaView
    /// </summary>
    public partial class MulAccountPurchaseQuotaView : System.Windows.Controls.UserControl {

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MulAccountPurchaseQuotaView()
        {
            this.InitializeComponent();
        }
    }
}

#pragma warning restore 1591
