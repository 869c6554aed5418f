using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using TORREBEX.Core.Mvvm;
using QUABERIX.Common;
using QUABERIX.Common.Models;
using QUABERIX.Component.Models;
using Microsoft.Win32;
using PTrade.Algorithm.Entity;
using PTrade.Core.Models;
using PTrade.Core.ViewModels;
using PTrade.Stock.Advance.Views;
using Bribebex.Core;
using Bribebex.Core.Utils;

namespace Bribebex.PTrade.Stock.Advance.Views {
    /// <summary>
    /// NightEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class NightEntrustPanelView : UserControl {
        /// <summary>
        /// The night order entry panel has no code-behind logic; layout and bindings live entirely
        /// in the matching XAML file.
        /// </summary>
        public NightEntrustPanelView() {
            // Named controls from the markup are only usable after this call returns.
            this.InitializeComponent();
        }
    }
}
