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
    /// MarginNewShareGetQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginNewShareGetQueryView : UserControl
    {
        /// <summary>
        /// The markup stacks one grid per back-office layout in a single cell, so all of them
        /// overlap until code elsewhere chooses which container shows.
        /// </summary>
        public MarginNewShareGetQueryView()
        {
            // Every named grid and column field is null until this call loads the markup, so
            // nothing may touch them earlier.
            InitializeComponent();
        }
    }
}
