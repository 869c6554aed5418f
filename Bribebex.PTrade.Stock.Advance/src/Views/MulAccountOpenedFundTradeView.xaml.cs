/*
 * UserControl code-behind with no logic of its own: the constructor loads the XAML markup and
 * nothing more.
 */
#pragma warning disable 1591

namespace Bribebex.PTrade.Stock.Advance.Views {
    
    
    /// <summary>
    /// MulAccountOpenedFundTradeView
    /// </summary>
    public partial class MulAccountOpenedFundTradeView : System.Windows.Controls.UserControl {

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MulAccountOpenedFundTradeView()
        {
            // Elements declared in the markup can be reached only after this call returns.
            this.InitializeComponent();
        }
    }
}

#pragma warning restore 1591
