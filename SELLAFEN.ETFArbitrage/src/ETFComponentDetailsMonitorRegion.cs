/*
 * Region that shows the component details of one ETF trade and acts on them. The three order
 * commands find the monitor item in the container's HandicapMonitorRegion whose TradeItem matches
 * the current TradeDetails. Each then calls that item's Withdraw with the display text of SELL,
 * BUY or SELLTOBUY. SetSelectItem switches the shown trade and refreshes every component's
 * EnableAmount, and the ETF's own, from the container's StockInfoRegion holdings. Every path that
 * reaches the container casts it to ETFArbitrage, so this region must be attached to one.
 */
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFComponentDetailsMonitorRegion : Region
    {
        public ETFTradeDetails TradeDetails
        {
            get { return GetValue(() => TradeDetails); }
            set { SetValue(() => TradeDetails, value); }
        }

        public ETFComponentDetailsMonitorRegion()
        {
            TradeDetails = new ETFTradeDetails();
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        public ETFTradeDetailsItem SelectedItem
        {
            get { return GetValue(() => SelectedItem); }
            set { SetValue(() => SelectedItem, value); }
        }

        #region IsComponentCodeCheckedCommand
        public ICommand IsComponentCodeCheckedCommand
        {
            // Each read of the property returns a new RelayCommand instance.
            get { return new RelayCommand<bool>(OnIsComponentCodeCheckedClick); }
        }

        public void OnIsComponentCodeCheckedClick(bool isChecked)
        {

        }
        #endregion

        #region WithdrawCommand
        public ICommand WithdrawCommand
        {
            get { return new RelayCommand(OnWithdraw); }
        }

        /// <summary>
        /// Does nothing when no trade is shown or no monitor item is linked to it. A container that
        /// is not an ETFArbitrage makes the cast throw.
        /// </summary>
        public void OnWithdraw()
        {
            if (TradeDetails == null) return;
            // FirstOrDefault takes the first monitor item whose TradeItem equals the shown
            // details, or null if none does.
            var monitorItem = ((ETFArbitrage)Container).HandicapMonitorRegion.TradeItems.FirstOrDefault(m => m.TradeItem == TradeDetails);
            if (monitorItem == null) return;

            monitorItem.Withdraw(TradeType.SELL.DisplayText);
        }
        #endregion

        #region ReplenishCommand
        public ICommand ReplenishCommand
        {
            get { return new RelayCommand(OnReplenish); }
        }

        /// <summary>
        /// Follows the same lookup as OnWithdraw, but passes the BUY display text.
        /// </summary>
        public void OnReplenish()
        {
            if (TradeDetails == null) return;
            var monitorItem = ((ETFArbitrage)Container).HandicapMonitorRegion.TradeItems.FirstOrDefault(m => m.TradeItem == TradeDetails);
            if (monitorItem == null) return;
            monitorItem.Withdraw(TradeType.BUY.DisplayText);
        }
        #endregion

        #region WithdrawReplenishCommand
        public ICommand WithdrawReplenishCommand
        {
            get { return new RelayCommand(OnWithdrawReplenish); }
        }

        /// <summary>
        /// Passes the SELLTOBUY display text, which combines the sell and buy directions in one
        /// call.
        /// </summary>
        public void OnWithdrawReplenish()
        {
            if (TradeDetails == null) return;
            var monitorItem = ((ETFArbitrage)Container).HandicapMonitorRegion.TradeItems.FirstOrDefault(m => m.TradeItem == TradeDetails);
            if (monitorItem == null) return;
            monitorItem.Withdraw(TradeType.SELLTOBUY.DisplayText);
        }
        #endregion

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);

        }

        /// <summary>
        /// Updates one holding. It sets the matching component row's EnableAmount and, if the code
        /// is the ETF's own, the ETF row's too. Any exception, such as a null TradeDetails, is
        /// swallowed.
        /// </summary>
        private void OnStockHoldInfoChanged(StockHoldInfoQueryResponse obj)
        {
            try
            {
                var item = TradeDetails.DetailsList.FirstOrDefault(e => e.StockCode == obj.StockCode);
                if (item != null) item.EnableAmount = obj.EnableAmount;
                if (obj.StockCode == TradeDetails.ETFDetails.StockCode) TradeDetails.ETFDetails.EnableAmount = obj.EnableAmount;
            }
            catch { }
        }

        /// <summary>
        /// Rows whose code is missing from the list are set to 0, not left at their old value. For
        /// example, with a list holding only code A at 300, row A gets 300 and row B gets 0.
        /// </summary>
        private void UpdateEnableAmounts(List<StockHoldInfoQueryResponse> list)
        {
            try
            {
                // When a stock code is listed twice, its last entry is used.
                var dict = list.GroupBy(key => key.StockCode).ToDictionary(g => g.Key, g => g.Last());
                foreach (var item in TradeDetails.DetailsList)
                {
                    if (dict.ContainsKey(item.StockCode))
                    {
                        item.EnableAmount = dict[item.StockCode].EnableAmount;
                    }
                    else
                    {
                        item.EnableAmount = 0;
                    }
                }
                if (dict.ContainsKey(TradeDetails.ETFDetails.StockCode))
                {
                    TradeDetails.ETFDetails.EnableAmount = dict[TradeDetails.ETFDetails.StockCode].EnableAmount;
                }
                else
                {
                    TradeDetails.ETFDetails.EnableAmount = 0;
                }
            }
            catch { }
        }

        /// <summary>
        /// TradeDetails is assigned before the refresh because UpdateEnableAmounts reads it. ToList
        /// takes a snapshot of the holdings at the moment of selection. A null item leads to an
        /// exception inside UpdateEnableAmounts, which is swallowed.
        /// </summary>
        public void SetSelectItem(ETFTradeDetails item)
        {
            TradeDetails = item;
            List<StockHoldInfoQueryResponse> holds = ((ETFArbitrage)Container).General.StockInfoRegion.HoldInfos.ToList();
            UpdateEnableAmounts(holds);
        }
    }
}
