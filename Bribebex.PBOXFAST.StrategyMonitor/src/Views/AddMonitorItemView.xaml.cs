/*
 * Code-behind for a XAML-defined window derived from CWindow; its only logic is the constructor,
 * which loads the window's markup.
 */
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using DevExpress.Xpf.Editors;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PBOXFAST.Infrastructure;
using DevExpress.Xpf.Editors.Settings;
using System.Windows;
using Newtonsoft.Json;
using DevExpress.Xpf.Grid;

namespace Bribebex.PBOXFAST.StrategyMonitor.Views
{
    /// <summary>
    /// AddMonitorItemView.xaml 的交互逻辑
    /// </summary>
    public partial class AddMonitorItemView : CWindow
    {
        public AddMonitorItemView()
        {
            // Must run first so that the named elements declared in the XAML exist before anything
            // uses them.
            InitializeComponent();
        }
    }
}
