using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Bribebex.Core.ClientModules.Core;

using DevExpress.Xpf.Grid;
using MessageBox = TorrebexWpfControls.Windows.MessageBox;
using PTrade.Core.Constant;
using Bribebex.Core.Constant;
using Bribebex.Core.Event;
using Bribebex.Core.Services.QuoteServices;
using Bribebex.Core.Services.ServicesCommand.CommandServices;
using Bribebex.PTrade.Margin;
using Bribebex.PTrade.Margin.ClientModules.Margin.Adapters;
using Bribebex.PTrade.Margin.ClientModules.Margin.Models;
using Bribebex.PTrade.Margin.Commands;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginNewShareGetView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginNewShareGetView : UserControl
    {
        /// <summary>
        /// Share and bond grids share one cell and overlap; the bond grid declares no columns, so
        /// what it shows depends on its data source.
        /// </summary>
        public MarginNewShareGetView()
        {
            // This call creates NewShareGrid, NewBondGrid and their column fields, so it must run
            // before any code uses them.
            InitializeComponent();
        }
    }
}
