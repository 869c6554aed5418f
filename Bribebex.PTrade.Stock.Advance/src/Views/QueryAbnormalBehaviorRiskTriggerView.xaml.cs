/*
 * Code-behind for a WPF user control whose only code loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// QueryAbnormalBehaviorRiskTriggerView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryAbnormalBehaviorRiskTriggerView : UserControl
    {
        public QueryAbnormalBehaviorRiskTriggerView()
        {            
            // Builds the elements declared in the XAML, so they exist once construction finishes.
            this.InitializeComponent();
        }
    }
}
