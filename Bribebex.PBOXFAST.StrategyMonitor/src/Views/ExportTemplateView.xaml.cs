/*
 * Code-behind for a XAML-defined window based on CWindow, with no logic beyond loading its markup
 * when it is constructed.
 */
using System.Windows;
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Strategy;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Editors;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.StrategyMonitor.Views
{
    /// <summary>
    /// ExportTemplateView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportTemplateView : CWindow
    {
        public ExportTemplateView()
        {
            // Loads the companion XAML; without this call the window would show none of its
            // declared content.
            InitializeComponent();
        }
    }
}
