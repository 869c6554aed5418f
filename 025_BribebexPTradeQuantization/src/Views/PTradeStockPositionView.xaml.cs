using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Bribebex.Core.Enums;
using Bribebex.PTrade.Core.Events;
using Bribebex.PTrade.Core.Service;
using Bribebex.PTrade.Core.Config;
using Bribebex.PTrade.Core.Models;
using Bribebex.PTrade.Core.Status;
using Bribebex.PTrade.PositionComponent.ViewModels;
using Bribebex.PTrade.Quantization.Strategies;
using Bribebex.Core.Trade;
using Bribebex.Core.Utils;
using Bribebex.Core.Utils.Extensions;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Core.Service.View;
using Bribebex.Core.Command;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PTradeStockPositionView.xaml 的交互逻辑
    /// </summary>
    public partial class PTradeStockPositionView : UserControl
    {
        /// <summary>
        /// Stock position grid view. This constructor sets no data context, so it must be supplied
        /// from outside.
        /// </summary>
        public PTradeStockPositionView()
        {
            // Builds the visual tree from XAML before any code touches the grid.
            InitializeComponent();
        }
    }
}
