/*
 * Code-behind for a XAML user control rather than a window, so it is placed inside another
 * element; construction only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using DevExpress.Xpf.Editors;
using Bribebex.Core;

namespace Bribebex.PBOXFAST.StrategyMonitor.Views
{
    /// <summary>
    /// <see cref="StrategyMonitorView"/>的交互逻辑
    /// </summary>
    public partial class StrategyMonitorView : UserControl
    {
        public StrategyMonitorView()
        {
            // Builds the visual tree from the XAML before any caller touches the control's named
            // elements.
            InitializeComponent();
        }
    }
}
