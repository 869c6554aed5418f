/*
 * Keeps a master list of ETF trade monitor items and a displayed collection bound to the view. The
 * displayed collection holds either the whole list or only items in a finished sell state,
 * depending on a checkbox command. New items go to the front of both lists, and delete removes the
 * selection from both. Double-click pushes the selected item's trade into sibling regions of the
 * owning container for manual trading. The filter flag is shared by the checkbox handler and Add,
 * so items that arrive while filtered follow the same rule.
 */
using SELLAFEN.Common;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFArbitrageInfoRegion : Region
    {
        /// <summary>
        /// 已显示的Items
        /// </summary>
        public ObservableCollection<ETFTradeMonitorItem> TradeItems
        {
            get { return GetValue(() => TradeItems); }
            set { SetValue(() => TradeItems, value); }
        }
        /// <summary>
        /// 全部的Items
        /// </summary>
        public List<ETFTradeMonitorItem> TotalItems { get; set; }

        /// <summary>
        /// Last value passed in by the checkbox command; Add reads it to decide whether a new item
        /// is shown.
        /// </summary>
        private bool isFinishedFilter;

        /// <summary>
        /// Both lists start empty, so Add, Delete and the filter can run before any item has
        /// arrived.
        /// </summary>
        public ETFArbitrageInfoRegion()
        {
            this.TradeItems = new ObservableCollection<ETFTradeMonitorItem>();
            this.TotalItems = new List<ETFTradeMonitorItem>();
        }
        /// <summary>
        /// 选中的Item
        /// </summary>
        public ETFTradeMonitorItem SelectedItem
        {
            get { return GetValue(() => SelectedItem); }
            set { SetValue(() => SelectedItem, value); }
        }

        public ICommand RowDoubleClickCommand
        {
            get { return new RelayCommand(DoubleClick); }
        }

        public ICommand ChechedCommand
        {
            get
            {
                return new RelayCommand<bool>(GoCorveTrade);
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand(Delete);
            }
        }

   
        /// <summary>
        /// Builds a new collection and assigns it through SetValue instead of editing the old one,
        /// so the view rebinds in one step. TotalItems order, newest first, is kept. For example,
        /// with three items where only the middle one is SellStockFinished, checking leaves just
        /// that item and unchecking restores all three.
        /// </summary>
        private void GoCorveTrade(bool  isChecked)
        {
            isFinishedFilter = isChecked;
            if (!isChecked)
            {
                TradeItems = new ObservableCollection<ETFTradeMonitorItem>(TotalItems);
            }
            else
            {
                List<ETFTradeMonitorItem> temp = new List<ETFTradeMonitorItem>();
                TotalItems.ForEach(item =>
                {
                    if (IsFinishedSell(item))
                        temp.Add(item);
                });
                TradeItems = new ObservableCollection<ETFTradeMonitorItem>(temp);
            }
        }

        /// <summary>
        /// Only these two statuses count as finished; every other status is hidden while the filter
        /// is on.
        /// </summary>
        private static bool IsFinishedSell(ETFTradeMonitorItem item)
        {
            return item.ETFTradeStatus == ETFTradeStatus.SellETFFinished ||
                item.ETFTradeStatus == ETFTradeStatus.SellStockFinished;
        }
       

        /// <summary>
        /// Removes from both lists, since TotalItems is what the filter rebuilds from. If the
        /// selection is in neither list, or is null, Remove returns false and nothing changes. Any
        /// exception is swallowed.
        /// </summary>
        private void Delete()
        {
            try
            {
                TotalItems.Remove(SelectedItem);
                TradeItems.Remove(SelectedItem);
                SelectedItem = null;
            }
            catch { }
        }

        /// <summary>
        /// 双击表格详情
        /// </summary>
        public void DoubleClick()
        {
            (Container as ETFArbitrage).MonitorManagerRegion.SelectedItem = null;
            (Container as ETFArbitrage).ComponentDetailsMonitorRegion.SetSelectItem(SelectedItem.TradeItem);
            (Container as ETFArbitrage).General.Index = 0;
            (Container as ETFArbitrage).General.ManualTrade.SelectedCode = (Container as ETFArbitrage).General.ManualTrade.ETFList.FirstOrDefault(p => p.FundCode == SelectedItem.TradeItem.ETFDetails.StockCode);
            (Container as ETFArbitrage).General.ManualTrade.TradeItem = SelectedItem.TradeItem;
            (Container as ETFArbitrage).General.ManualTrade.TradeKey = SelectedItem;
        }

        /// <summary>
        /// The newest item goes first in both lists. While the finished-trade filter is checked it
        /// is added to the display list only if it is in a finished sell state.
        /// </summary>
        public void Add(ETFTradeMonitorItem item)
        {
            TotalItems.Insert(0, item);
            // Inserting at index 0 in both lists keeps TradeItems in the same relative order that
            // GoCorveTrade would rebuild from TotalItems.
            if (!isFinishedFilter || IsFinishedSell(item))
                TradeItems.Insert(0, item);
        }
    }
}
