/*
 * Code-behind for a view derived from CWindow whose constructor only loads its XAML markup.
 */
using System.Windows;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Controls;


namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// BondClickReplyComfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class BondClickReplyComfirmView : CWindow 
    {
	    [MethodImpl(MethodImplOptions.NoInlining)]
        public BondClickReplyComfirmView()
        {
            // The base CWindow constructor has already run by this point.
            InitializeComponent();
        }
    }
}
