/*
 * Provides a view model for setting up ETF arbitrage monitoring. Attaching it to a container loads
 * the ETF code list from that container's data API. The user picks a fund and edits a setting, and
 * the confirm command then either builds a new monitor item and adds it to the parent's monitor
 * list, or copies the setting onto an existing item. ETFOrderInfo and ETFSuspensionDetail are data
 * holders whose properties are stored through the region's GetValue/SetValue.
 */
using SELLAFEN.Common;
using SELLAFEN.ETFArbitrage;
using TORREBEX.WPF.Core;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFAutoTrade : Region
    {
        /// <summary>
        /// Starts with the combo box enabled and a fresh setting. CancelCommand puts the region
        /// back into this same state.
        /// </summary>
        public ETFAutoTrade()
        {
            this.IsEnabledComboBox = true;
            this.Setting = new ETFArbitragerepareSetting();
        }

        /// <summary>
        /// While this is null, confirming adds a new monitor item. When it is set, confirming only
        /// replaces the setting on this item.
        /// </summary>
        public ETFMonitorItem MonitItem
        {
            get { return GetValue(() => this.MonitItem); }
            set { SetValue(() => this.MonitItem, value); }
        }

        public ObservableCollection<ETFCodeQueryResponse> ETFList
        {
            get { return GetValue(() => this.ETFList); }
            set { SetValue(() => this.ETFList, value); }
        }

        public ETFArbitragerepareSetting Setting
        {
            get { return GetValue(() => this.Setting); }
            set { SetValue(() => this.Setting, value); }
        }

        public ETFCodeQueryResponse SelectedCode
        {
            get { return GetValue(() => this.SelectedCode); }
            set { SetValue(() => this.SelectedCode, value); }
        }

        /// <summary>
        /// Only the confirm and cancel commands set this, and both set it back to true.
        /// </summary>
        public bool IsEnabledComboBox
        {
            get { return GetValue(() => this.IsEnabledComboBox); }
            set { SetValue(() => this.IsEnabledComboBox, value); }
        }

        /// <summary>
        /// Each read builds a new RelayCommand that passes the chosen item to Init.
        /// </summary>
        public ICommand CodeSelectionedChanged
        {
            get
            {
                return new RelayCommand<ETFCodeQueryResponse>(this.Init);
            }
        }

        /// <summary>
        /// Returns at once on a null code.
        /// </summary>
        public void Init(ETFCodeQueryResponse Code)
        {
            if (Code == null) return;
        }




        /// <summary>
        /// Needs the container to be both a QCControl and an ETFArbitrage, because either failed
        /// `as` cast gives a null dereference.
        /// </summary>
        public ICommand ComfirmCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (MonitItem == null)
                    {
                        // SelectedCode must be non-null, and the query must return at least one
                        // element, because only element [0] is used.
                        var fundInfo = (Container as QCControl).DataApi.QueryEtfDetail(new ETFDetailInfoRequest { StockCode = SelectedCode.FundCode })[0];

                        var monitorItem = new ETFMonitorItem();
                        monitorItem.SetContainer(Container);
                        // The setting is cloned, so later edits in this form do not reach the new
                        // item. The item is always created with 收含息.
                        monitorItem.Init(fundInfo, this.Setting.Clone(), ArbitrageTradeCategoriesEnum.收含息);
                        monitorItem.NeedTrigger = false;
                        // Keeps a leading 收不含息 item in first place. For example, [X(收不含息), Y]
                        // becomes [X, new, Y], while [Y, X] becomes [new, Y, X].
                        if ((this.Container as ETFArbitrage).MonitorManagerRegion.ETFMonitorItems.Count > 0)
                        {
                            if ((this.Container as ETFArbitrage).MonitorManagerRegion.ETFMonitorItems[0].TradeType == ArbitrageTradeCategoriesEnum.收不含息)
                            {
                                (this.Container as ETFArbitrage).MonitorManagerRegion.ETFMonitorItems.Insert(1, monitorItem);
                            }
                            else
                            {
                                (this.Container as ETFArbitrage).MonitorManagerRegion.ETFMonitorItems.Insert(0, monitorItem);
                            }
                        }
                        else
                        {
                            (this.Container as ETFArbitrage).MonitorManagerRegion.ETFMonitorItems.Insert(0, monitorItem);
                        }

                        (this.Container as ETFArbitrage).ComponentDetailsMonitorRegion.SetSelectItem(monitorItem.TradeItem);
                    }
                    else
                    {
                        // Replaces the existing item's setting with a fresh clone rather than
                        // sharing this region's instance.
                        MonitItem.TradeItem.TradeSetting = this.Setting.Clone();
                    }
                    // Setting is not reset here, so the next confirm starts from the values just
                    // used.
                    MonitItem = null;
                    IsEnabledComboBox = true;
                });
            }
        }

        /// <summary>
        /// Drops any pending item and discards the edited setting by replacing it with a new one.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MonitItem = null;
                    this.Setting = new ETFArbitragerepareSetting();
                    IsEnabledComboBox = true;
                });
            }
        }
        /// <summary>
        /// Base attachment runs first, so Container is set before the list query runs. The
        /// container must be a QCControl.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // Wraps the query result in a new collection, replacing any earlier list on each
            // attach.
            this.ETFList = new ObservableCollection<ETFCodeQueryResponse>((container as QCControl).DataApi.QueryETFCode());

        }


    }

    /// <summary>
    /// Pairs a request id and an entrusted amount with the detail row they belong to.
    /// </summary>
    public class ETFOrderInfo
    {
        public int RequestId { get; set; }
        public int EntrustAmount { get; set; }
        public ETFSuspensionDetail Item { get; set; }
    }

    /// <summary>
    /// Holds one row of order details, with every property stored and notified through the region's
    /// GetValue/SetValue.
    /// </summary>
    public class ETFSuspensionDetail : Region
    {
        public bool EnableTrade
        {
            get { return GetValue(() => this.EnableTrade); }
            set { SetValue(() => this.EnableTrade, value); }
        }


        public string StockCode
        {
            get { return GetValue(() => this.StockCode); }
            set { SetValue(() => this.StockCode, value); }
        }
        public string StockName
        {
            get { return GetValue(() => this.StockName); }
            set { SetValue(() => this.StockName, value); }
        }
        public string MarketCode
        {
            get { return GetValue(() => this.MarketCode); }
            set { SetValue(() => this.MarketCode, value); }
        }
        /// <summary>
        /// Kept as a string, so no date parsing or checking happens here.
        /// </summary>
        public string SuspensionDate
        {
            get { return GetValue(() => this.SuspensionDate); }
            set { SetValue(() => this.SuspensionDate, value); }
        }

        public EntrustBS EntrustBS
        {
            get { return GetValue(() => this.EntrustBS); }
            set { SetValue(() => this.EntrustBS, value); }
        }
        public int EntrustTotalAmount
        {
            get { return GetValue(() => this.EntrustTotalAmount); }
            set { SetValue(() => this.EntrustTotalAmount, value); }
        }
        public StockStatus ETFTradeStatus
        {
            get { return GetValue(() => this.ETFTradeStatus); }
            set { SetValue(() => this.ETFTradeStatus, value); }
        }
        public double SuspensionPrice
        {
            get { return GetValue(() => this.SuspensionPrice); }
            set { SetValue(() => this.SuspensionPrice, value); }
        }
        /// <summary>
        /// 最新价
        /// </summary>
        public double SuspensionLastPrice
        {
            get { return GetValue(() => this.SuspensionLastPrice); }
            set { SetValue(() => this.SuspensionLastPrice, value); }
        }
        public int EntrustAmount
        {
            get { return GetValue(() => this.EntrustAmount); }
            set { SetValue(() => this.EntrustAmount, value); }
        }
        public int DealAmount
        {
            get { return GetValue(() => this.DealAmount); }
            set { SetValue(() => this.DealAmount, value); }
        }
        public string DealDate
        {
            get { return GetValue(() => this.DealDate); }
            set { SetValue(() => this.DealDate, value); }
        }

        /// <summary>
        /// Stored alongside the other order fields on this row.
        /// </summary>
        public int RequestId
        {
            get { return GetValue(() => this.RequestId); }
            set { SetValue(() => this.RequestId, value); }
        }
    }
}
