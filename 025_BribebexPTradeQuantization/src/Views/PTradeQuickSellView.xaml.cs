using QUABERIX.Tool.CodeEditor;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Quantization.Strategies;
using Bribebex.WPF.Controls;
using Bribebex.Core.Utils;
using Bribebex.Core.Database;
using QUABERIX.Common.Models;
using System.Windows.Threading;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core.Service;
using TORREBEX.Log;
using Bribebex.Core.Enums;
using System.ComponentModel.Composition;
using Bribebex.Core.Config;
using Bribebex.Core.Quote;
using Bribebex.Core.Trade;
using Bribebex.Core.Utils.EventAggregation;
using Bribebex.PTrade.Core.Events;
using Bribebex.PTrade.Core.Status;
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Core.Models;
using Bribebex.Core.Utils.Extensions;
using Bribebex.PTrade.Core.Config;
using Bribebex.Core.Utils.Encrypt;
using Bribebex.PTrade.Quantization.ViewModels;
using DevExpress.Xpf.Core;
using Bribebex.PTrade.Core.Utils;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PTradeQuickSellView.xaml 的交互逻辑
    /// </summary>
    public partial class PTradeQuickSellView : CWindow
    {
        /// <summary>
        /// Quick-sell window, derived from CWindow. The constructor does no setup beyond loading
        /// the markup, so behaviour lives in XAML and bound objects.
        /// </summary>
        public PTradeQuickSellView()
        {
            // Named controls are unavailable until this call returns.
            InitializeComponent();
        }
    }
}
