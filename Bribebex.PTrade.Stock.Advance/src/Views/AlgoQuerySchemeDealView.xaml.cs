/*
 * WPF user control code-behind for the algo scheme deal query view, with the visual layout
 * declared in its XAML markup.
 */
using Bribebex.PTrade.Stock.Advance.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoQuerySchemeDealView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoQuerySchemeDealView : UserControl
    {
        public AlgoQuerySchemeDealView()
        {
            // Builds the control's element tree from the compiled markup; named elements stay null
            // until this call returns.
            InitializeComponent();
        }
    }
}
