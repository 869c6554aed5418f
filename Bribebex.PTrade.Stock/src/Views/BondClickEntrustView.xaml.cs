/*
 * View code-behind; constructing it loads the XAML layout and nothing else.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// BondClickEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class BondClickEntrustView 
    {
	    [MethodImpl(MethodImplOptions.NoInlining)]
        public BondClickEntrustView()
        {
            // This call assigns the named element fields.
            InitializeComponent();
        }
    }
}
