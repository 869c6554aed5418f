/*
 * View code-behind with no logic beyond loading its XAML in the constructor.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// BondClickReplyEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class BondClickReplyEntrustView 
    {
	    /// <summary>
	    /// This attribute keeps the constructor from being inlined.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.NoInlining)]
        public BondClickReplyEntrustView()
        {
            InitializeComponent();
        }
    }
}
