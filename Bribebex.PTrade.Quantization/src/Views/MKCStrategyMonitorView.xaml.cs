/*
 * Code-behind for the strategy monitor user control. The constructor's InitializeComponent call
 * loads the paired XAML markup, and this part of the class holds no other logic.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using TORREBEX.Log;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core.Models;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.ViewModels;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// MKCStrategyMonitorView.xaml 的交互逻辑
    /// </summary>
    public partial class MKCStrategyMonitorView : UserControl
    {
        public MKCStrategyMonitorView()
        {
            // This must be the first step, so that the elements named in the XAML exist before
            // anything uses them.
            InitializeComponent();
        }
    }
}
