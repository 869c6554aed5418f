/*
 * Code-behind for a WPF user control whose only code builds the control from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Controls;
using DevExpress.Xpf.Core;

namespace Bribebex.PTrade.Stock.Advance.Views {
    /// <summary>
    /// NewETFTrendView.xaml 的交互逻辑
    /// </summary>
    public partial class NewETFTrendView : UserControl {
        public NewETFTrendView()
            : base() {
            // Loads the XAML-defined visual tree; nothing in the control exists before this call.
            this.InitializeComponent();
        }
    }
}
