/*
 * Code-behind for the quick-sell view, a window type that derives from CWindow. Building it only
 * runs InitializeComponent, which loads the paired XAML so its elements and bindings are created.
 */
using QUABERIX.Tool.CodeEditor;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using QUABERIX.Common.Models;
using System.Windows.Threading;
using Bribebex.WPF.Core;
using TORREBEX.Log;
using System.ComponentModel.Composition;
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Core.Models;
using Bribebex.PTrade.Quantization.ViewModels;
using DevExpress.Xpf.Core;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PTradeQuickSellView.xaml 的交互逻辑
    /// </summary>
    public partial class PTradeQuickSellView : CWindow
    {
        public PTradeQuickSellView()
        {
            InitializeComponent();
        }
    }
}
