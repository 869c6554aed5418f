using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Windows;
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
    /// MarginNewShareEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginNewShareEntrustView : UserControl
    {
        /// <summary>
        /// The layout is an empty Grid, so this constructor only loads that markup; the entrust
        /// controls get no named fields to reach from code-behind.
        /// </summary>
        public MarginNewShareEntrustView()
        {
            // InitializeComponent must run first, since it creates the elements that any later
            // code in this constructor would read.
            InitializeComponent();
        }
    }
}
