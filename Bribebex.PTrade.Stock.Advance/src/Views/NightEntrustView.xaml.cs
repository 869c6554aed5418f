/*
 * Code-behind for a WPF user control whose constructor only loads the XAML markup.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using QUABERIX.Common.Models;
using Microsoft.Win32;

namespace Bribebex.PTrade.Stock.Advance.Views {
    /// <summary>
    /// NightEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class NightEntrustView : UserControl {
        public NightEntrustView() {
            // Parses the XAML and creates the child elements the markup declares.
            this.InitializeComponent();
        }
    }
}
