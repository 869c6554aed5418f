/*
 * WPF user control whose constructor only builds its layout from the XAML; it holds no code-behind
 * logic.
 */
using System.Windows.Controls;
using Bribebex.Core;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginHisDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMarginHisDealView : UserControl
    {
        public QueryMarginHisDealView()
        {
            // Loads the XAML-defined elements, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
