/*
 * View code-behind that only loads its XAML markup when constructed.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// BondClickEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class BondClickEntrustPanelView 
    {
	    /// <summary>
	    /// NoInlining stops the JIT from inlining this constructor.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.NoInlining)]
        public BondClickEntrustPanelView()
        {
            InitializeComponent();
        }
    }
}
