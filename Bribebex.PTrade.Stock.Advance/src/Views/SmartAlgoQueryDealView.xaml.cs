/*
 * User control code-behind with no logic beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// SmartAlgoQueryDealView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartAlgoQueryDealView : UserControl
    {
        public SmartAlgoQueryDealView()
        {
            // Loads the XAML; named elements are unusable until it returns.
            InitializeComponent();
        }
    }
}
