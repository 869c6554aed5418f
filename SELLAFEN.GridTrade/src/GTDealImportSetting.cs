/*
 * Lets the user pick already-executed deals and attach them to one grid trigger level of a grid
 * trade. Choosing `GridValue` clears the deal list, sets the buy/sell side from the trigger type
 * and derives an inclusive price band from the neighbouring triggers in `ImportGridValue`.
 * `Filter`, reached through `FilterCommand`, validates the band and then picks a data source by
 * account type: spot, futures or option. It filters by code, side and price band, and fills
 * `GTDealItems` with rows tagged with the chosen trigger value. The check-all commands and
 * `OnUpdateStatus` keep a tri-state `IsChecked` in step with each row's `EnableTrade`. `OnOK`
 * turns the enabled rows into entrust responses, hands them to the matching trigger and writes
 * totals and average prices to the monitor item. `GridTrade` must be supplied through
 * `SetContainer` first, because filtering, date lookup and `OnOK` all dereference it.
 */
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// 成交导入设置
    /// </summary>
    public class GTDealImportSetting : Editor, ICloneable
    {
        /// <summary>
        /// Starts as open long, buy, today-only, repeats allowed, with an empty deal list. The list
        /// exists up front so the check-all loops and the `GridValue` setter have a collection to
        /// work on before any filtering runs.
        /// </summary>
        public GTDealImportSetting()
        {
            FutureDirection = FuturesDirection.开多;
            BsDirection = EntrustBS.EntrustBuy;
            TimeSpan = TimeSpanMode.TodayEntrust;
            EnableRepeat = true;
            GTDealItems = new ObservableCollection<GTDealItem>();
        }

        #region 属性
        /// <summary>
        /// 所属网格交易
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public GridTrade GridTrade { get; set; }

        #region 导入合约信息
        /// <summary>
        /// 合约代码
        /// </summary>
        public string StockCode
        {
            // Every bindable property here is stored through the base `Editor`'s
            // `GetValue`/`SetValue`, keyed by the property expression. `StockCode` is the
            // exact-match key for the stock code, contract code or option code in the three
            // filters.
            get
            {
                return GetValue(() => StockCode);
            }
            set
            {
                SetValue(() => StockCode, value);
            }
        }

        public string MarketCode
        {
            get
            {
                return GetValue(() => MarketCode);
            }
            set
            {
                SetValue(() => MarketCode, value);
            }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get
            {
                return GetValue(() => StockName);
            }
            set
            {
                SetValue(() => StockName, value);
            }
        }

        /// <summary>
        /// 标的类型
        /// </summary>
        public UnderlyingTypeEnum UnderlyingCodeType
        {
            // `OnOK` takes the stock conversion path only for STOCK. Every other value, options
            // included, goes through the futures response path.
            get
            {
                return GetValue(() => UnderlyingCodeType);
            }
            set
            {
                SetValue(() => UnderlyingCodeType, value);
            }
        }
        /// <summary> 导入网格触发价的列表 </summary>
        public ObservableCollection<GTTriggerItem> ImportGridValue
        {
            // `UpdatePriceInterval` reads the triggers on each side of the selected one in this
            // list. The entry before it (idx-1) gives the band maximum and the entry after it
            // (idx+1) gives the minimum.
            get
            {
                return GetValue(() => ImportGridValue);
            }
            set
            {
                SetValue(() => ImportGridValue, value);
            }
        }
        /// <summary> 导入网格触发价 </summary>
        public GTTriggerItem GridValue
        {
            get
            {
                return GetValue(() => GridValue);
            }
            set
            {
                // Switching to a different trigger empties the current rows, since each row
                // carries the previous trigger's value in its `ImportGridValue`.
                if (value != GridValue)
                {
                    if (GTDealItems != null)
                    {
                        GTDealItems.Clear();
                    }
                }
                SetValue(() => GridValue, value);
                if (value != null)
                {
                    // A High trigger selects sell; any other trigger type selects buy. This
                    // overwrites whatever side was chosen before.
                    BsDirection = value.TriggerType == TriggersType.High ? EntrustBS.EntrustSell : EntrustBS.EntrustBuy;
                }
                // The band is recomputed only when the trigger list is present; otherwise the old
                // min/max stay.
                if (ImportGridValue != null)
                {
                    UpdatePriceInterval();
                }
            }
        }
        /// <summary> 导入合约方向 </summary>
        public FuturesDirection FutureDirection
        {
            get
            {
                return GetValue(() => FutureDirection);
            }
            set
            {
                SetValue(() => FutureDirection, value);
            }
        }
        /// <summary> 导入合约买卖方向 </summary>
        public EntrustBS BsDirection
        {
            get
            {
                return GetValue(() => BsDirection);
            }
            // Used as an exact-match filter on `EntrustBS` in all three filter paths, so only
            // deals on this side are listed.
            set
            {
                SetValue(() => BsDirection, value);
            }
        }
        /// <summary> 成交价区间的起始范围 </summary>
        public double DealPriceMinInterval
        {
            get
            {
                return GetValue(() => DealPriceMinInterval);
            }
            // The min and max bounds are inclusive in every filter. `Validate` rejects max below
            // min, but only when `IsModify` is false.
            set
            {
                SetValue(() => DealPriceMinInterval, value);
            }
        }
        /// <summary> 成交价区间的结束范围 </summary>
        public double DealPriceMaxInterval
        {
            get
            {
                return GetValue(() => DealPriceMaxInterval);
            }
            set
            {
                SetValue(() => DealPriceMaxInterval, value);
            }
        }
        /// <summary> 成交时间范围 </summary>
        public TimeSpanMode TimeSpan
        {
            get
            {
                return GetValue(() => TimeSpan);
            }
            // Only the stock path applies this date range. `GetDateByMode` maps it to an index in
            // `FiveTradeDate`.
            set
            {
                SetValue(() => TimeSpan, value);
            }
        }

        /// <summary>
        /// 全选状态
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return GetValue(() => IsChecked);
            }
            // `true` means every row is enabled, `false` means none, and `null` means a mix.
            // `OnUpdateStatus` recomputes it and the check-all commands set it directly.
            set
            {
                SetValue(() => IsChecked, value);
            }
        }

        /// <summary> 过滤不可导入的合约 </summary>
        public bool EnableRepeat
        {
            get
            {
                return GetValue(() => EnableRepeat);
            }
            // Passed into each filter method. The futures and option filters set their copy to
            // false before using it, so those paths always start a fresh list.
            set
            {
                SetValue(() => EnableRepeat, value);
            }
        }
        /// <summary> 成交导入网格 </summary>
        public ObservableCollection<GTDealItem> GTDealItems
        {
            get
            {
                return GetValue(() => GTDealItems);
            }
            set
            {
                SetValue(() => GTDealItems, value);
            }
        }
        /// <summary> 查询成交委托 </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand FilterCommand
        {
            // Each read builds a new `RelayCommand` around the method, so the commands hold no
            // state of their own.
            get { return new RelayCommand(Filter); }
        }
        /// <summary> 全选选择框 </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand CheckAllCommand
        {
            get { return new RelayCommand(OnCheckAll); }
        }

        /// <summary> 取消全选选择框 </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand UncheckAllCommand
        {
            get { return new RelayCommand(OnUncheckAll); }
        }
        /// <summary> 选择框状态 </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand UpdateStatusCommand
        {
            get { return new RelayCommand(OnUpdateStatus); }
        }
        /// <summary> 监控项 </summary>
        public GTMonitorItem MonitorItem { get; set; }

        #endregion

        #endregion

        #region 方法
        #region 设置属性值
        /// <summary>
        /// 查询成交委托
        /// </summary>
        public void Filter()
        {
            // When `Validate` fails nothing is queried, and the existing rows stay as they are.
            if (Validate())
            {
                // Reads the account type from `MonitorItem`, which must be set with a
                // `TradeAccount`. Any account type other than the three handled leaves
                // `GTDealItems` untouched.
                if (MonitorItem.TradeAccount.AccountType == OptionGroupAccountType.Spot)
                {
                    var stockEntrustQueryResponses = GetStockEntrustInfo();
                    //查询需要导入成交项
                    FilteredDealByStock(stockEntrustQueryResponses, EnableRepeat);
                }
                else if (MonitorItem.TradeAccount.AccountType == OptionGroupAccountType.Future)
                {
                    var futureEntrustQueryResponses = GetFutureEntrustInfo();
                    FilteredDealByFutures(futureEntrustQueryResponses, EnableRepeat);
                }
                else if (MonitorItem.TradeAccount.AccountType == OptionGroupAccountType.Option)
                {
                    var featureEntrustQueryResponses = GetOptionEntrustInfo();
                    FilteredDealByOption(featureEntrustQueryResponses, EnableRepeat);
                }
            }
        }

        /// <summary>
        /// 选中全部
        /// </summary>
        protected virtual void OnCheckAll()
        {
            // Enables every row and then reports all-checked. An empty list still ends with
            // `IsChecked` true.
            foreach (var item in GTDealItems)
            {
                item.EnableTrade = true;
            }
            IsChecked = true;
        }

        /// <summary>
        /// 取消选中全部
        /// </summary>
        protected virtual void OnUncheckAll()
        {
            // Disables every row; an empty list still ends with `IsChecked` false.
            foreach (var item in GTDealItems)
            {
                item.EnableTrade = false;
            }
            IsChecked = false;
        }
        public virtual void OnUpdateStatus()
        {
            // Counts the enabled rows to pick the tri-state value. For example, 3 rows with 2
            // enabled gives `null`. Zero is tested first, so an empty list yields false rather
            // than true.
            int checkCount = 0;
            foreach (var item in GTDealItems)
            {
                if (item.EnableTrade)
                {
                    checkCount++;
                }
            }
            if (checkCount == 0)
            {
                IsChecked = false;
            }
            else if (checkCount == GTDealItems.Count)
            {
                IsChecked = true;
            }
            else
            {
                IsChecked = null;
            }
        }

        #endregion


        /// <summary>
        /// 确定
        /// </summary>
        protected override void OnOK()
        {
            try
            {
                // Finds the monitor's first trigger whose `TriggerValue` equals the selected one,
                // using exact double equality. A null `GridValue` or no match throws here; the
                // catch below shows the message, and `DialogResult` is never set true.
                var triggerItem = GridTrade.MonitorManagerRegion.MonitorItem.TriggerList.Where(g => g.TriggerValue == GridValue.TriggerValue).FirstOrDefault();
                //切换Grid
                triggerItem.Withdraw(null);
                // The "Price" totals actually sum money (amount × price), so dividing them by the
                // amount totals at the end gives volume-weighted averages.
                int totalBuyAmount = 0;
                int totalSellAmount = 0;
                double totalBuyPrice = 0;
                double totalSellPrice = 0;
                //选择不响应确定操作
                DialogResult = null;
                IEnumerable<GTDealItem> gtdeallist = GTDealItems.OrderByDescending(x => x.ImportGridValue).Distinct();
                if (UnderlyingCodeType == UnderlyingTypeEnum.STOCK)
                {
                    List<StockEntrustQueryResponse> entrustList = new List<StockEntrustQueryResponse>();
                    //禁用的不添加到列表
                    foreach (var item in GTDealItems)
                    {
                        var grid = GridTrade.MonitorManagerRegion.MonitorItem.TriggerList.Where(g => g.TriggerValue == item.ImportGridValue).FirstOrDefault();
                        if (item.EnableTrade)
                        {
                            StockEntrustQueryResponse entrustResponse = new StockEntrustQueryResponse();
                            entrustResponse.InitDate = item.EntrustDate;
                            entrustResponse.EntrustTime = item.EntrustTime;
                            entrustResponse.EntrustBS = item.Direction;
                            // The fractional `DealAmount` is rounded to an integer share count,
                            // while the balance uses the unrounded amount. For example, 99.6 at
                            // price 10 gives amount 100 and balance 996.
                            entrustResponse.BusinessAmount = (int)Math.Round(item.DealAmount, 0);
                            entrustResponse.BusinessPrice = item.DealPrice;
                            entrustResponse.BusinessBalance = item.DealAmount * item.DealPrice;
                            // Any side other than `EntrustBuy` is added to the sell totals.
                            if (item.Direction == EntrustBS.EntrustBuy)
                            {
                                totalBuyAmount += entrustResponse.BusinessAmount;
                                totalBuyPrice += entrustResponse.BusinessBalance;
                            }
                            else
                            {
                                totalSellAmount += entrustResponse.BusinessAmount;
                                totalSellPrice += entrustResponse.BusinessBalance;
                            }
                            entrustList.Add(entrustResponse);
                        }
                    }
                    //建立成交相关性
                    triggerItem.SetResponse(entrustList.ToList<QueryResponse>());
                }
                else
                {
                    // Non-stock rows become futures responses. The integer entrust time is turned
                    // into a string, and the open/close direction is carried over.
                    List<FutureEntrustQueryResponse> entrustList = new List<FutureEntrustQueryResponse>();
                    foreach (var item in GTDealItems)
                    {
                        if (item.EnableTrade)
                        {
                            FutureEntrustQueryResponse entrustResponse = new FutureEntrustQueryResponse();
                            entrustResponse.EntrustDate = item.EntrustDate;
                            entrustResponse.EntrustTime = Convert.ToString(item.EntrustTime);
                            entrustResponse.EntrustBS = item.Direction;
                            entrustResponse.BusinessAmount = (int)Math.Round(item.DealAmount, 0);
                            entrustResponse.BusinessPrice = item.DealPrice;
                            entrustResponse.BusinessBalance = item.DealAmount * item.DealPrice;
                            entrustResponse.FuturesDirection = item.FutureDirection;
                            if (item.Direction == EntrustBS.EntrustBuy)
                            {
                                totalBuyAmount += entrustResponse.BusinessAmount;
                                totalBuyPrice += entrustResponse.BusinessBalance;
                            }
                            else
                            {
                                totalSellAmount += entrustResponse.BusinessAmount;
                                totalSellPrice += entrustResponse.BusinessBalance;
                            }
                            entrustList.Add(entrustResponse);
                        }
                    }
                    //建立成交相关性
                    triggerItem.SetResponse(entrustList.ToList<QueryResponse>());
                }


                // The monitor's cumulative amounts and averages are replaced, not added to, by
                // this import's totals. For example, buys of 100 @ 10 and 200 @ 11 give amount 300
                // and average 3200 / 300 ≈ 10.667. A zero amount yields an average of 0 instead of
                // dividing.
                GridTrade.MonitorManagerRegion.MonitorItem.CumulativeBuyAmount = totalBuyAmount;
                GridTrade.MonitorManagerRegion.MonitorItem.CumulativeSellAmount = totalSellAmount;
                GridTrade.MonitorManagerRegion.MonitorItem.AverageBuyPrice = totalBuyAmount == 0 ? 0 : totalBuyPrice / totalBuyAmount;
                GridTrade.MonitorManagerRegion.MonitorItem.AverageSellPrice = totalSellAmount == 0 ? 0 : totalSellPrice / totalSellAmount;
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Any failure in the import is shown to the user with its message under a
                // format-error title.
                MessageBox.Show(ex.Message, "格式错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }


        /// <summary>
        /// 获取证券委托信息
        /// </summary>
        private List<StockEntrustQueryResponse> GetStockEntrustInfo()
        {
            // Seeds the list with a copy of the grid trade's historical deal responses when
            // present. `ToList` makes a new list, so the `AddRange` below does not alter that
            // history.
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            //模型成交信息
            if (GridTrade.HistStockDealResponse != null)
                list = GridTrade.HistStockDealResponse.ToList();
            //账户成交
            list.AddRange(SELLAFENContext.EntrustData.GetStockEntrustInfos(GridTrade.GetAccount(OptionGroupAccountType.Spot)).Where(e => e.EntrustStatus == EntrustStatus.PartlyDeal || e.EntrustStatus == EntrustStatus.Deal));
            // Returns history plus only those account entrusts whose status is partly dealt or
            // fully dealt.
            return list;
        }

        /// <summary>
        /// 过滤股票
        /// </summary>
        private void FilteredDealByStock(List<StockEntrustQueryResponse> list, bool enableRepeat)
        {
            // Always replaces the row collection, so earlier results are dropped whatever
            // `enableRepeat` holds.
            GTDealItems = new ObservableCollection<GTDealItem>();
            //在选择时间区间
            int selecttime = GetDateByMode(TimeSpan);
            // Today is `FiveTradeDate[4]`. Together with `selecttime`, this bounds `InitDate`
            // inclusively, e.g. Day2 spans `FiveTradeDate[2]` through `FiveTradeDate[4]`.
            int todaytime = GetDateByMode(TimeSpanMode.TodayEntrust);
            //同一合约
            //限定成交委托价范围
            //方向
            //选择时间区间
            List<StockEntrustQueryResponse> Firstenumerable = list.Where(r => r.StockCode == StockCode).ToList();
            // The price band is inclusive at both ends, on the executed `BusinessPrice`.
            List<StockEntrustQueryResponse> Secondenumerable = Firstenumerable.Where(r => r.BusinessPrice >= DealPriceMinInterval && r.BusinessPrice <= DealPriceMaxInterval).ToList();
            List<StockEntrustQueryResponse> Threeenumerable = Secondenumerable.Where(s => s.EntrustBS == BsDirection).ToList();
            List<StockEntrustQueryResponse> enumerable = Threeenumerable.Where(t => t.InitDate >= selecttime && t.InitDate <= todaytime).ToList();
            if (enumerable != null)
            {
                foreach (var item in enumerable)
                {
                    GTDealItem newitem = new GTDealItem();
                    // The deal quantity is recovered as balance / price; for example, 2000 / 20
                    // gives 100. A `BusinessPrice` of 0 would give Infinity or NaN in double
                    // arithmetic.
                    newitem.DealAmount = item.BusinessBalance / item.BusinessPrice;
                    newitem.DealPrice = item.BusinessPrice;
                    newitem.StockCode = item.StockCode;
                    newitem.StockName = item.StockName;
                    newitem.EntrustDate = item.InitDate;
                    newitem.EntrustTime = item.EntrustTime;
                    newitem.EntrustPrice = item.EntrustPrice;
                    newitem.EntrustAmount = item.EntrustAmount;
                    newitem.Direction = item.EntrustBS;
                    // Each row is tagged with the current trigger value. A null `GridValue` throws
                    // here.
                    newitem.ImportGridValue = GridValue.TriggerValue;
                    GTDealItems.Add(newitem);
                }
            }
        }
        /// <summary>
        /// 查询期货委托
        /// </summary>
        private ObservableCollection<FutureEntrustQueryResponse> GetFutureEntrustInfo()
        {
            // Returns whatever the futures monitor's `EntrustInfos` holds; the freshly created
            // collection is discarded.
            ObservableCollection<FutureEntrustQueryResponse> list = new ObservableCollection<FutureEntrustQueryResponse>();
            list = GridTrade.General.FutureInfoMonitor.EntrustInfos;
            return list;
        }
        /// <summary>
        /// 查询期权委托
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<OptionEntrustItem> GetOptionEntrustInfo()
        {
            ObservableCollection<OptionEntrustItem> list = new ObservableCollection<OptionEntrustItem>();
            // Takes a snapshot with `ToList`, then skips null entries. The result is always a new
            // collection, empty when nothing remains.
            var orginenumerable = GridTrade.General.OptionInfoMonitor.EntrustInfos.ToList();
            foreach (var item in orginenumerable)
            {
                if (item != null)
                {
                    list.Add(item);
                }
            }
            if (list.Count != 0)
                return new ObservableCollection<OptionEntrustItem>(list);
            else
                return new ObservableCollection<OptionEntrustItem>();
        }
        /// <summary>
        /// 过滤期货
        /// </summary>
        private void FilteredDealByFutures(ObservableCollection<FutureEntrustQueryResponse> list, bool enableRepeat)
        {
            //不允许重复导入
            enableRepeat = false;
            // With the flag forced false above, the row collection is always replaced.
            if (!enableRepeat)
            {
                GTDealItems = new ObservableCollection<GTDealItem>();
            }
            // Futures rows get no date filtering; every row is stamped with today's trade date.
            int todaytime = GetDateByMode(TimeSpanMode.TodayEntrust);

            //限制同一期货合约,方向
            //限定成交委托价范围
            var firstenumerable = list.Where(c => c.ContractCode == StockCode && c.EntrustBS == BsDirection && c.FuturesDirection == FutureDirection).ToList();
            // Applies the inclusive price band after the code, buy/sell and open/close matches.
            var secondenumerable = firstenumerable.Where(c => c.BusinessPrice >= DealPriceMinInterval && c.BusinessPrice <= DealPriceMaxInterval).ToList();
            if (secondenumerable != null)
            {
                foreach (var item in secondenumerable)
                {
                    GTDealItem newitem = new GTDealItem();
                    // Futures rows take the executed quantity directly from `BusinessAmount`
                    // rather than deriving it from the balance.
                    newitem.DealAmount = item.BusinessAmount;
                    newitem.DealPrice = item.BusinessPrice;
                    newitem.StockCode = item.ContractCode;
                    newitem.EntrustDate = todaytime;
                    // The entrust time string is parsed onto today's date, converted to the long
                    // time form and cast to int.
                    newitem.EntrustTime = (int)DateTimeHelper.DateTimeToLongTime(DateTimeHelper.StringTimeToDate(item.EntrustTime, DateTime.Now));
                    newitem.EntrustPrice = item.EntrustPrice;
                    newitem.EntrustAmount = item.EntrustAmount;
                    newitem.Direction = item.EntrustBS;
                    newitem.FutureDirection = item.FuturesDirection;
                    newitem.ImportGridValue = GridValue.TriggerValue;
                    GTDealItems.Add(newitem);
                }
            }
        }
        /// <summary>
        /// 过滤期权
        /// </summary>
        private void FilteredDealByOption(ObservableCollection<OptionEntrustItem> list, bool enableRepeat)
        {
            //不允许委托号重复
            enableRepeat = false;
            // As with futures, the forced flag means the option rows are always rebuilt from
            // scratch.
            if (!enableRepeat)
            {
                GTDealItems = new ObservableCollection<GTDealItem>();
            }
            int todaytime = GetDateByMode(TimeSpanMode.TodayEntrust);
            //期权合约  
            //方向 
            var selectenumerable = list.Where(c => c.OptionCode == StockCode && c.EntrustBS == BsDirection && c.EntrustOC == FutureDirection);
            // Option entries must match the code, the buy/sell side and `EntrustOC` equal to
            // `FutureDirection`, then fall inside the inclusive price band.
            var secondenumerable = selectenumerable.Where(c => c.BusinessPrice >= DealPriceMinInterval && c.BusinessPrice <= DealPriceMaxInterval).ToList();
            if (secondenumerable != null)
            {
                foreach (var item in secondenumerable)
                {
                    GTDealItem newitem = new GTDealItem();
                    newitem.DealAmount = item.BusinessAmount;
                    newitem.DealPrice = item.BusinessPrice;
                    newitem.StockCode = item.OptionCode;
                    // Option rows are also stamped with today's trade date, with no date
                    // filtering.
                    newitem.EntrustDate = todaytime;
                    newitem.EntrustTime = item.EntrustTime;
                    newitem.EntrustPrice = item.EntrustPrice;
                    newitem.EntrustAmount = item.EntrustAmount;
                    newitem.Direction = item.EntrustBS;
                    newitem.FutureDirection = item.EntrustOC;
                    newitem.ImportGridValue = GridValue.TriggerValue;
                    GTDealItems.Add(newitem);
                }
            }
        }

        /// <summary>
        /// 交易价范围集合，从导入网格实例中获取
        /// </summary>
        private void UpdatePriceInterval()
        {
            // Uses `IndexOf` to locate the selected trigger. With triggers [12, 11, 10] and 11
            // selected (idx 1), the band becomes max 12 and min 10. At idx 0 the max is the
            // trigger itself (12) and the min is 11. A one-item list sets both bounds to that
            // value. When the trigger is not found, both bounds stay unchanged.
            var idx = ImportGridValue.IndexOf(GridValue);
            if (idx == -1)
                return;
            else if (idx == 0)
            {
                DealPriceMaxInterval = ImportGridValue[idx].TriggerValue;
            }
            else
            {
                DealPriceMaxInterval = ImportGridValue[idx - 1].TriggerValue;
            }

            if (idx == ImportGridValue.Count - 1)
            {
                DealPriceMinInterval = ImportGridValue[idx].TriggerValue;
            }
            else
            {
                DealPriceMinInterval = ImportGridValue[idx + 1].TriggerValue;
            }

        }
        /// <summary>
        /// 时间区间
        /// </summary>
        private int GetDateByMode(TimeSpanMode mode)
        {
            // `FiveTradeDate` must hold at least five ints, with index 4 as today and lower
            // indexes reaching further back. The default branch covers every other mode with the
            // earliest date.
            switch (mode)
            {
                case TimeSpanMode.TodayEntrust:
                    return GridTrade.FiveTradeDate[4];
                case TimeSpanMode.Day1:
                    return GridTrade.FiveTradeDate[3];
                case TimeSpanMode.Day2:
                    return GridTrade.FiveTradeDate[2];
                case TimeSpanMode.Day3:
                    return GridTrade.FiveTradeDate[1];
                default:
                    return GridTrade.FiveTradeDate[0];
            }
        }
        #endregion
        #region ICloneable
        /// <summary>
        /// 克隆
        /// </summary>
        public object Clone()
        {
            // Starts from the constructor defaults, then copies the listed values. `GTDealItems`
            // and `ImportGridValue` are assigned by reference, so the clone shares those
            // collections. `GridValue`, `MarketCode`, `UnderlyingCodeType`, `IsChecked` and
            // `MonitorItem` keep the defaults.
            var newObj = new GTDealImportSetting();
            newObj.GTDealItems = GTDealItems;
            newObj.GridTrade = GridTrade;
            newObj.StockCode = StockCode;            
            newObj.StockName = StockName;
            newObj.ImportGridValue = ImportGridValue;
            newObj.FutureDirection = FutureDirection;
            newObj.BsDirection = BsDirection;
            newObj.DealPriceMinInterval = DealPriceMinInterval;
            newObj.DealPriceMaxInterval = DealPriceMaxInterval;
            newObj.TimeSpan = TimeSpan;            
            newObj.EnableRepeat = EnableRepeat;
            return newObj;
        }
        #endregion

        #region Editor
        /// <summary>
        /// 设置容器
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // A non-null container is cast to `GridTrade`, which throws if it is another type. A
            // null container leaves the current `GridTrade` in place.
            base.SetContainer(container);

            if (container != null)
                GridTrade = (GridTrade)container;
        }

        /// <summary>
        /// 格式验证
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // The min/max order check applies only when `IsModify` is false. The warning goes
            // through `GridTrade.MessageBox`, so `GridTrade` must be set.
            if (!IsModify)
            {
                if (DealPriceMaxInterval < DealPriceMinInterval)
                {
                    GridTrade.MessageBox.Show("最高价格不能小于最低价格！", "格式错误", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            // On success `DialogResult` is cleared, so validating alone never closes or confirms
            // the dialog.
            DialogResult = null;
            return true;
        }
        #endregion
    }
}
