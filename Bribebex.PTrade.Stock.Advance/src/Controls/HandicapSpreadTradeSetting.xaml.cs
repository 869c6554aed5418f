/*
 * Code-behind for the handicap spread trade setting control; its constructor builds the
 * XAML-defined content first and then sets HasChildren to true.
 */
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.Controls
{
    /// <summary>
    /// HandicapSpreadTradeSetting.xaml 的交互逻辑
    /// </summary>
    public partial class HandicapSpreadTradeSetting
    {
        public HandicapSpreadTradeSetting()
        {
            InitializeComponent();
            HasChildren = true;
        }
    }
}
