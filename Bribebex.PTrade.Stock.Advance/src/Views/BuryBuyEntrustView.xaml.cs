/*
 * Code-behind for BuryBuyEntrustView, adding no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Controls;


namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// BuryBuyEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class BuryBuyEntrustView
    {
        public BuryBuyEntrustView()
        {
            // Builds the XAML-defined elements, which stay unset until this runs.
            InitializeComponent();
        }
    }
}
