/*
 * Code-behind for a WPF user control that does nothing beyond building itself from its XAML
 * definition.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using QUABERIX.Common;
using QUABERIX.Common.Models;
using Microsoft.Win32;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.Views {
    /// <summary>
    /// NightEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class NightEntrustPanelView : UserControl {
        public NightEntrustPanelView() {
            // Builds the control's content from the XAML markup when the view is instantiated.
            this.InitializeComponent();
        }
    }
}
