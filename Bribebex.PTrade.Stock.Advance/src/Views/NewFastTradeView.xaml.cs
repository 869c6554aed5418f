/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout, so any behavior
 * comes from the markup and its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Controls;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Bribebex.WPF.Controls;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using System.Timers;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Views {
    /// <summary>
    /// NewFastTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class NewFastTradeView : UserControl {
        public NewFastTradeView() {
            // Runs the generated loader that parses the XAML and assigns the named elements, which
            // are unusable until this returns.
            this.InitializeComponent();
        }
    }
}
