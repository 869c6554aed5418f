/*
 * Holds the shared state of the ETF arbitrage screen. SetContainer builds the manual-trade,
 * auto-trade and stock-info regions, an event queue, a timer, an entrust-query manager bound to
 * the container's data API, and an empty per-code detail dictionary, so it must run before the
 * command or the query methods are used. GlobalSettingCommand edits a copy of the global settings
 * in a modal window and, once confirmed, adopts the copy and pushes its price details into that
 * dictionary. GetAllETFCodeList and GetETFDetail read ETF data through the container's data API
 * and cache the replies.
 */
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.ETFArbitrage
{
    /// <summary>
    /// ETF套利界面信息
    /// </summary>
    public class ETFGeneral : Region
    {
        public ETFManualTrade ManualTrade
        {
            get { return GetValue(() => ManualTrade); }
            set { SetValue(() => ManualTrade, value); }
        }

        public ETFAutoTrade AutoTrade
        {
            get { return GetValue(() => AutoTrade); }
            set { SetValue(() => AutoTrade, value); }
        }

        public int Index
        {
            get { return GetValue(() => Index); }
            set { SetValue(() => Index, value); }
        }

        public StockInfoMonitor StockInfoRegion
        {
            get { return GetValue(() => StockInfoRegion); }
            set { SetValue(() => StockInfoRegion, value); }
        }

        private QueryEntrustResponsesManager QuerManager;
        public QueryEntrustResponsesManager QuerResponses
        {
            get { return QuerManager; }
            set { QuerManager = value; }
        }

        private TimerInvoke timer;
        public TimerInvoke Timer
        {
            get { return timer; }
            set { timer = value; }
        }

        private OEventQueue eventQueue;
        public OEventQueue EventQueue
        {
            get { return eventQueue; }
            set { eventQueue = value; }
        }


        /// <summary>
        /// Keyed by stock code. It is null until SetContainer runs, and in this class only
        /// GlobalSettingCommand fills it, after the settings window is confirmed.
        /// </summary>
        public Dictionary<string, ETFArbitrageModifyPriceDetail> ETFArbitrageDetails
        {
            get { return GetValue(() => ETFArbitrageDetails); }
            set { SetValue(() => ETFArbitrageDetails, value); }
        }

        /// <summary>
        /// ETF全局设置对象
        /// </summary>
        private ETFGlobalManger globalSetting;
        public ETFGlobalManger ETFGlobalSetting
        {
            get { return globalSetting; }
            set { globalSetting = value; }
        }

        /// <summary>
        /// ETF全局设置
        /// </summary>
        [JsonIgnore]
        public ICommand GlobalSettingCommand
        {
            get
            {
                // A new RelayCommand is built on every read of the property, and its action runs
                // against this instance.
                return new RelayCommand(() =>
                {
                    ETFArbitrage container = (ETFArbitrage)(object)this.Container;
                    dynamic set = new System.Dynamic.ExpandoObject();
                    set.ResizeMode = ResizeMode.NoResize;
                    set.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    set.Title = "ETF通用全局设置";
                    // The window edits this fresh manager instead of ETFGlobalSetting, so
                    // cancelling leaves the current settings untouched. The loops below seed it
                    // with clones of the existing codes and price details.
                    ETFGlobalManger action = new ETFGlobalManger();
                    action.SetContainer(container);
                    // ETFGlobalSetting has a public setter and may be null here. Recreating it
                    // keeps the loops below from throwing.
                    if (ETFGlobalSetting == null)
                    {
                        ETFGlobalSetting = new ETFGlobalManger();
                        ETFGlobalSetting.SetContainer(container);
                    }
                    foreach (var item in ETFGlobalSetting.PriceSetting.SelectedCodes)
                    {
                        // A code is skipped if the new manager already holds an entry with that
                        // stock code. For existing codes A, A, B, only one A and one B are cloned
                        // in.
                        var ss = action.PriceSetting.SelectedCodes.Where(m => m.StockCode == item.StockCode).FirstOrDefault();
                        if (ss == null)
                        {
                            action.PriceSetting.SelectedCodes.Add(ArbitrageHelper.Clone(item));
                        }
                    }
                    foreach (var item in ETFGlobalSetting.PriceSetting.ETFArbitrageModifyPriceDetails)
                    {
                        var ss = action.PriceSetting.ETFArbitrageModifyPriceDetails.Where(m => m.StockCode == item.StockCode).FirstOrDefault();
                        if (ss == null)
                        {
                            action.PriceSetting.ETFArbitrageModifyPriceDetails.Add(ArbitrageHelper.Clone(item));
                        }
                    }
                    var isOk = WindowHelper.ShowWindowModal(container.WindowType, action, SELLAFEN.ETFArbitrage.Themes.ETFArbitrageThemeKeys.ETFArbitrageGlobalSettingTemplateKey, set, container.Owner);
                    // Only a confirmed window replaces the live settings. Any other result
                    // discards the edited copy.
                    if (isOk == true)
                    {
                        ETFGlobalSetting = action;
                        ETFGlobalSetting.PriceSetting.SelectedCodes = action.PriceSetting.SelectedCodes;
                        ETFGlobalSetting.PriceSetting.ETFArbitrageModifyPriceDetails = action.PriceSetting.ETFArbitrageModifyPriceDetails;
                        ETFGlobalSetting.PriceSetting.MonitorItem = action.PriceSetting.MonitorItem;

                        // The indexer adds new codes and overwrites existing ones. Codes already
                        // in the dictionary but absent from the new settings stay in it.
                        foreach (var item in ETFGlobalSetting.PriceSetting.ETFArbitrageModifyPriceDetails)
                        {
                            ETFArbitrageDetails[item.StockCode] = item;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The container must be usable as a QCControl, because its DataApi is taken below. A cast
        /// to an incompatible type throws InvalidCastException.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            this.EventQueue = new OEventQueue();
            EventQueue.RegisterEventOnce(8000);
            this.ETFGlobalSetting = new ETFGlobalManger();
            ETFGlobalSetting.SetContainer(container);

            this.ManualTrade = new ETFManualTrade();
            this.ManualTrade.SetContainer(container);

            this.AutoTrade = new ETFAutoTrade();
            this.AutoTrade.SetContainer(container);

            this.Timer = new TimerInvoke(5, 50);
            this.QuerResponses = new QueryEntrustResponsesManager();
            this.QuerResponses.SetDataApi(((QCControl)(object)container).DataApi);

            this.StockInfoRegion = new StockInfoMonitor();
            StockInfoRegion.SetContainer(container);

            // Each call replaces every sub-object and this dictionary, so calling SetContainer
            // again drops details and global settings applied earlier.
            this.ETFArbitrageDetails = new Dictionary<string, ETFArbitrageModifyPriceDetail>();
        }

        private List<ETFCodeQueryResponse> etfCodeList;
        /// <summary>
        /// The code list is queried on the first call and then reused for the life of this object.
        /// If the query returns null, the next call queries again.
        /// </summary>
        public List<ETFCodeQueryResponse> GetAllETFCodeList()
        {
            if (etfCodeList == null)
                etfCodeList = ((QCControl)(object)Container).DataApi.QueryETFCode();
            return etfCodeList;
        }

        private Dictionary<string, ETFDetailInfoResponse> etfDetails;
        /// <summary>
        /// Returns the cached detail when it is still valid, otherwise queries the data API and
        /// stores the first element of the reply. It returns null when the reply is empty.
        /// </summary>
        public ETFDetailInfoResponse GetETFDetail(string code)
        {
            bool NeedReQuery = false;
            if (etfDetails == null)
            {
                NeedReQuery = true;
                etfDetails = new Dictionary<string, ETFDetailInfoResponse>();
            }
            //交易时段
            var IsTradeTime = Utility.IsTradeTime();
            // A cached entry is reused only outside trading hours, and only if its TradingDay
            // equals today's date as DateTimeToLongDate gives it. For example, an entry cached
            // yesterday and read today after the close is queried again. During trading hours, or
            // for an unseen code, the method always queries.
            if (etfDetails.ContainsKey(code) && IsTradeTime == false)
            {
                if (etfDetails[code].TradingDay != DateTimeHelper.DateTimeToLongDate(DateTime.Now))
                {
                    NeedReQuery = true;
                }
            }
            else
            {
                NeedReQuery = true;//重新请求
            }
            //重新请求
            if (NeedReQuery)
            {
                var result = ((QCControl)(object)Container).DataApi.QueryEtfDetail(new ETFDetailInfoRequest { StockCode = code });
                // An empty reply returns null and leaves any older cached entry in place. A later
                // call outside trading hours can still return that entry if its day is current.
                if (result.Count > 0)
                {
                    var array = result[0];
                    if (etfDetails.ContainsKey(code))
                    {
                        etfDetails[code] = array;
                    }
                    else
                    {
                        etfDetails.Add(code, array);
                    }
                }
                else
                {
                    return null;
                }
            }
            // Reaching this line means the code was either just stored or found valid in the
            // cache, so the indexer finds it.
            return etfDetails[code];
        }
    }
}
