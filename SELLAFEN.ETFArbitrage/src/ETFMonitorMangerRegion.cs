/*
 * Keeps the list of monitored ETF items for a view and exposes commands to start or stop, edit,
 * delete and open details for one item. Each command reaches sibling regions by casting Container
 * to ETFArbitrage. The commands share the auto-trade panel's MonitItem: editing loads the item
 * into that panel, the start/stop command checks against it, and deleting clears it.
 */
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static System.String;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFMonitorMangerRegion : Region
    {
        public ETFMonitorMangerRegion()
        {
            // Created here so bindings and the Remove call in the delete command find a collection
            // rather than null.
            ETFMonitorItems = new ObservableCollection<ETFMonitorItem>();
        }

        public ObservableCollection<ETFMonitorItem> ETFMonitorItems
        {
            get { return GetValue(() => ETFMonitorItems); }
            set { SetValue(() => ETFMonitorItems, value); }
        }

        public ETFMonitorItem SelectedItem
        {
            get { return GetValue(() => SelectedItem); }
            set { SetValue(() => SelectedItem, value); }
        }

        [JsonIgnore]
        public ICommand OpenStopCommand
        {
            get
            {
                // Each read of the property builds a new command; its parameter is the row's item.
                return new RelayCommand<ETFMonitorItem>((e) =>
                {
                    if (e.StartOrStopFlag == ETFConstant.Start)
                    {
                        // The item currently loaded in the auto-trade panel keeps its Start flag,
                        // and a message is shown instead.
                        if (((ETFArbitrage) Container).General.AutoTrade.MonitItem == e)
                            MessageBox.Show("监控中该品种有交易订单！");
                        else
                        {
                            e.StartOrStopFlag = ETFConstant.Stop;
                            // NeedTrigger is set to true alongside Stop here and to false
                            // alongside Start below.
                            e.NeedTrigger = true;
                        }
                    }
                    else
                    {
                        e.StartOrStopFlag = ETFConstant.Start;
                        e.NeedTrigger = false;
                    }
                });
            }
        }

        [JsonIgnore]
        public ICommand ModifyCommand
        {
            get
            {
                return new RelayCommand<ETFMonitorItem>((e) =>
                {
                    ((ETFArbitrage) Container).General.Index = 1;
                    var trade = ((ETFArbitrage) Container).General.AutoTrade;
                    trade.MonitItem = e;
                    // Locking the combo box keeps the panel on the edited item's ETF; deleting
                    // that item unlocks it again.
                    trade.IsEnabledComboBox = false;

                    // SelectedCode becomes null when no entry in ETFList has a FundCode equal to
                    // the item's ETFCode.
                    trade.SelectedCode = trade.ETFList.FirstOrDefault(f => f.FundCode == e.ETFCode);
                    trade.Setting = ArbitrageHelper.Clone<ETFArbitragerepareSetting>(e.TradeItem.TradeSetting);
                });
            }
        }

        [JsonIgnore]
        public ICommand DeteleCommand
        {
            get
            {
                return new RelayCommand<ETFMonitorItem>((e) =>
                {
                    var result = ((ETFArbitrage) Container).MessageBox.Show("确认要删除吗？", "提示", MessageBoxButton.YesNo);
                    // Any answer but Yes leaves both the list and the panel unchanged.
                    if (result != MessageBoxResult.Yes)
                        return;

                    ETFMonitorItems.Remove(e);

                    var trade = ((ETFArbitrage) Container).General.AutoTrade;
                    // If the removed item was loaded in the auto-trade panel, the panel is
                    // detached from it so it no longer refers to an item missing from the list.
                    if (((ETFArbitrage)Container).General.AutoTrade.MonitItem == e)
                    {
                        trade.MonitItem = null;
                        trade.IsEnabledComboBox = true;
                    }
                });
            }
        }

        public ICommand RowDoubleClickCommand
        {
            get
            {
                return new RelayCommand(DoubleClick);
            }
        }


        /// <summary>
        /// Clears the handicap region's selection first, then shows SelectedItem's trade item in
        /// the component details region; SelectedItem must be set, or reading TradeItem throws.
        /// </summary>
        public void DoubleClick()
        {
            ((ETFArbitrage)Container).HandicapMonitorRegion.SelectedItem = null;
            ((ETFArbitrage)Container).ComponentDetailsMonitorRegion.SetSelectItem(SelectedItem.TradeItem);
        }


    }
}
