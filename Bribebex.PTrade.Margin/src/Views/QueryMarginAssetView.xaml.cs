/*
 * WPF user control whose code only loads its XAML layout when constructed.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginAssetView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMarginAssetView : UserControl
    {
        public QueryMarginAssetView()
        {
            // Named child elements stay null until this call loads the markup.
            InitializeComponent();
        }
    }
}
