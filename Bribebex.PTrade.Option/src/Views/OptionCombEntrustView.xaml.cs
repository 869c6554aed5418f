/*
 * Code-behind for the combination entrust view; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// 期权合约组合委托视图
    /// </summary>
    public partial class OptionCombEntrustView : UserControl
    {
        public OptionCombEntrustView()
        {
            this.InitializeComponent();
        }
    }
}
