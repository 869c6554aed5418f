/*
 * Keeps per-template position statistics for a spot/futures arbitrage strategy: a stock dictionary
 * and a futures monitor for the build side, and the same pair for the close side. SetTempalte
 * rebuilds these from the template's calculation result through ResetTemplate. It then merges a
 * JSON cache saved for the same template and refreshes stock hold amounts from today's holdings.
 * AddData adds ordered target amounts per batch, and EntrustDeal sends this template's deal
 * responses to the build or close side. Both are synchronized on the instance, and the background
 * save in AddData takes the same lock.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// Serializable setting for one arbitrage template; the stock dictionaries are written as JSON
    /// and read back in SetTempalte to restore an earlier state.
    /// </summary>
    public class PortfolioInfo : Setting, IDisposable
    {
        private readonly object _lockObj = new object();

        /// <summary>
        /// Owning strategy container, set by SetContainer or taken from the template in
        /// SetTempalte; it supplies the account, the trade adapter lookups, the order region and
        /// the message box.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty]
        private FutureSpotArbitrage _container;

        /// <summary>
        /// Template whose calculation result defines which codes are tracked; EntrustDeal ignores
        /// every response while it is null.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        private TemplateItem _template;
        /// <summary>
        /// 买入组合，证券
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, StockDetailMonitor> _buildedic;

        /// <summary>
        /// 卖空组合，证券
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, StockDetailMonitor> _closedic;

        /// <summary>
        /// 买入组合，期货
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FutureDetailMonitor _buildDetail;

        /// <summary>
        /// 卖空组合，期货
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FutureDetailMonitor _closedDetail;

        private System.Threading.AutoResetEvent resetOrCurrentValueUpdateEvent;

        /// <summary>
        /// Date stamp of this state; restored entries are initialised with the cached value before
        /// it is overwritten with today's date.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _saveTime;

        private bool orderActionUpdate = false;

        /// <summary>
        /// Keys of batch legs already counted by AddData: BatchNo*10 marks the spot leg and
        /// BatchNo*10+1 the futures leg, so a repeated order action adds nothing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HashSet<long> _OrderActionSet;

        /// <summary>
        /// Guards Dispose(bool) so the event handle is released at most once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PortfolioInfo()
        {
            // Created unsignaled.
            resetOrCurrentValueUpdateEvent = new System.Threading.AutoResetEvent(false);
            orderActionUpdate = false;
            disposedValue = false;

            // Both dictionaries map a stock code to its monitor and are filled only by
            // ResetTemplate or by replacing them through the properties.
            _buildedic = new Dictionary<string, StockDetailMonitor>();
            _closedic = new Dictionary<string, StockDetailMonitor>();

            // Futures monitors start empty; ResetTemplate assigns their future object.
            _buildDetail = new FutureDetailMonitor();
            _closedDetail = new FutureDetailMonitor();
            _OrderActionSet = new HashSet<long>();

            // At this point _container is still null and both dictionaries are empty, so this call
            // returns at its guard; only later calls copy hold amounts.
            UpdateHoldList();
        }

        /// <summary>
        /// 证券数量
        /// </summary> 
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, StockDetailMonitor> Buildedic
        {
            // Keys are stock codes taken from the template's build stock values.
            get { return _buildedic; }
            set { _buildedic = value; }
        }

        /// <summary>
        /// 证券数量
        /// </summary> 
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<string, StockDetailMonitor> Closedic
        {
            // Keys are stock codes taken from the template's close stock values.
            get { return _closedic; }
            set { _closedic = value; }
        }

        public FutureDetailMonitor BuildFuture
        {
            get { return _buildDetail; }
            set { _buildDetail = value; }
        }

        public FutureDetailMonitor ClosedFuture
        {
            get { return _closedDetail; }
            set { _closedDetail = value; }
        }

        public DateTime SaveTime
        {
            get => _saveTime;
            set => _saveTime = value;
        }

        /// <summary>
        /// 模板模式，新建时使用这一个，优先判断
        /// </summary>
        /// <param name="template"></param>   
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTempalte(TemplateItem template)
        {
            // _container must come from the template before the account lookup below.
            _template = template;
            _container = _template._container;
            //陈旧缓存文件名称
            string path = Path.Combine(((QCControl)Container).GetRootPath(), "MonitorCache");
            path = Path.Combine(path, _template.templateSetting.TemplateID + ".json");

            PortfolioInfo oldInfo = JsonHelper.Read<PortfolioInfo>(path);

            // Today's holdings are fetched before the reset so restored entries can take the live
            // hold amount instead of the cached one.
            var holdinfo = SELLAFENContext.EntrustData.GetStockHoldInfos(_container.GetAccount(OptionGroupAccountType.UFT_DEEPOPTION), null);
            // Reset clears the dictionaries and OrderActionSet and rebuilds them from the
            // template; the merge below must run after it, or the reset would wipe the restored
            // data.
            ResetTemplate(template);

            if (oldInfo != null)
            {
                // Only codes still present in today's template and found in today's holdings are
                // restored; cached codes missing from either are dropped.
                foreach (var obj in oldInfo.Buildedic)
                {
                    if (Buildedic.ContainsKey(obj.Key))
                    {
                        var hold = holdinfo.Where(l => l.StockCode == obj.Key).FirstOrDefault();
                        if (hold == null) continue;
                        //更新股票持仓量，从今天服务器取
                        obj.Value.HoldAmount = hold.HoldAmount;
                        // HoldAmount was overwritten on the cached object first, so Copy brings
                        // today's hold amount together with the cached statistics.
                        Buildedic[obj.Key].Copy(obj.Value);
                        // The cached SaveTime is passed so the monitor can relate its stored data
                        // to the day it was saved.
                        Buildedic[obj.Key].InitDic(oldInfo.SaveTime);
                    }
                }

                foreach (var obj in oldInfo.Closedic)
                {
                    if (Closedic.ContainsKey(obj.Key))
                    {
                        var hold = holdinfo.Where(l => l.StockCode == obj.Key).FirstOrDefault();
                        if (hold == null) continue;
                        //更新股票持仓量，从今天服务器取
                        obj.Value.HoldAmount = hold.HoldAmount;
                        Closedic[obj.Key].Copy(obj.Value);
                        Closedic[obj.Key].InitDic(oldInfo.SaveTime);
                    }
                }

                // Cached futures state is copied only when it was saved for the same contract as
                // today's.
                if (BuildFuture.futureObject.Code.Equals(oldInfo.BuildFuture?.futureObject?.Code))
                    BuildFuture.Copy(oldInfo.BuildFuture);
                // Same contract check for the close side; a null cached monitor or object makes
                // Equals false and keeps the fresh state.
                if (ClosedFuture.futureObject.Code.Equals(oldInfo.ClosedFuture?.futureObject?.Code))
                    ClosedFuture.Copy(oldInfo.ClosedFuture);

                // Replaces the cleared set with the cached one, so batches counted before the
                // cache was written are not counted again.
                OrderActionSet = oldInfo.OrderActionSet;
            }

            // Stamps the state with today's date, without time, for the next save.
            _saveTime = DateTime.Now.Date;
        }

        /// <summary>
        /// 新建模板的时候使用
        /// </summary>
        /// <param name="template"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetTemplate(TemplateItem template)
        {
            // Any failure, such as a duplicate stock code in Add or a future code missing from the
            // value maps, is shown in a message box and leaves the state partly rebuilt.
            try
            {
                _template = template;
                // Clears all counts and batch keys so the template starts from zero; Clear relies
                // on this for the reset button.
                Buildedic.Clear();
                Closedic.Clear();
                OrderActionSet.Clear();
                ClosedFuture.Init();
                BuildFuture.Init();

                var BuildSpotAmount = _template.templateSetting.BuildCloseSetting.BuildSpotAmount;
                var CloseSpotAmount = _template.templateSetting.BuildCloseSetting.CloseSpotAmount;

                // One fresh monitor per build stock, keyed by the stock's own code; a code
                // appearing twice makes Add throw.
                foreach (var spot in _template.BasisMonitorItem.CalcResult.buildStockValue)
                {
                    var info = new StockDetailMonitor();
                    info.UnderlyingObject = spot.Value;

                    Buildedic.Add(spot.Value.Code, info);
                }
                foreach (var spot in _template.BasisMonitorItem.CalcResult.closeStockValue)
                {
                    var info = new StockDetailMonitor();
                    info.UnderlyingObject = spot.Value;

                    Closedic.Add(spot.Value.Code, info);
                }

                // The selected future is looked up by the code stored in the calculation result;
                // an absent key throws into the catch below.
                BuildFuture.futureObject = _template.BasisMonitorItem.CalcResult.buildFutureValue[_template.BasisMonitorItem.CalcResult.buildFutureCode];
                ClosedFuture.futureObject = _template.BasisMonitorItem.CalcResult.closeFutureValue[_template.BasisMonitorItem.CalcResult.closeFutureCode];
                BuildFuture.IsSelected = true;
                ClosedFuture.IsSelected = true;

                // CodeAmount records how many stocks each side tracks, for example 50 close stocks
                // give ClosedFuture.CodeAmount 50.
                ClosedFuture.CodeAmount = Closedic.Count;
                BuildFuture.CodeAmount = Buildedic.Count;
            }
            catch (Exception ex)
            {
                _container.MessageBox.Show(ex.ToString(), "检查数据", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public HashSet<long> OrderActionSet
        {
            get => _OrderActionSet;
            set => _OrderActionSet = value;
        }

        /// <summary>
        /// 新增成交数据
        /// </summary>
        /// <param name="entrust"></param>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void AddData(OrderAction entrust, OrderTypeEnum ordertype)
        {
            // Multiplying by ten leaves room for the leg suffix: BatchNo 37 gives key 370 for the
            // spot leg and 371 for the futures leg.
            long BatchInfo = entrust.BatchNo * 10;

            //统计数据
            if (entrust.Direction == ArbitrageDirectionEnum.SpotToFuture)
            {
                //BuildSpot
                if (ordertype != OrderTypeEnum.FutureOrder && !OrderActionSet.Contains(BatchInfo))
                {
                    // Spot target amounts are added only for codes this template tracks; other
                    // codes in the order are ignored.
                    foreach (var detail in entrust.OrderDic)
                    {
                        if (Buildedic.ContainsKey(detail.Key))
                        {
                            Buildedic[detail.Key].Amount += detail.Value.TargetAmount;
                        }
                    }

                    // The key is recorded even if no code matched, so a second call for the same
                    // batch never adds spot amounts.
                    OrderActionSet.Add(BatchInfo);
                }

                //BuildFuture
                if (ordertype != OrderTypeEnum.SpotOrder && !OrderActionSet.Contains(BatchInfo + 1))
                {
                    if (entrust.futureOrder != null)
                    {
                        BuildFuture.Amount += entrust.futureOrder.TargetAmount;
                    }

                    // Marked as done even when futureOrder is null, so a later call for this batch
                    // cannot add a future amount.
                    OrderActionSet.Add(BatchInfo + 1);
                }
            }
            else
            {
                //CloseSpot
                if (ordertype != OrderTypeEnum.FutureOrder && !OrderActionSet.Contains(BatchInfo))
                {
                    // Close side mirrors the build side with the same keys; the direction decides
                    // which dictionaries a batch updates.
                    foreach (var detail in entrust.OrderDic)
                    {
                        if (Closedic.ContainsKey(detail.Key))
                        {
                            Closedic[detail.Key].Amount += detail.Value.TargetAmount;
                        }
                    }

                    OrderActionSet.Add(BatchInfo);
                }

                //CloseFuture
                if (ordertype != OrderTypeEnum.SpotOrder && !OrderActionSet.Contains(BatchInfo + 1))
                {
                    if (entrust.futureOrder != null)
                    {
                        ClosedFuture.Amount += entrust.futureOrder.TargetAmount;
                    }

                    OrderActionSet.Add(BatchInfo + 1);
                }
            }

            // Save runs off the calling thread and takes the instance lock held by AddData and
            // EntrustDeal, so it does not overlap with their changes to the dictionaries and OrderActionSet.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                lock (this)
                {
                    Save();
                }
            });
        }

        /// <summary>
        /// 设置当前持仓信息对应的配置文件
        /// </summary>
        /// <param name="container"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            // Lets the base setting keep the container and keeps a typed reference for trade
            // adapter and UI access.
            base.SetContainer(container);
            _container = (FutureSpotArbitrage)container;
        }

        /// <summary>
        /// 成交回报处理,刷新资金账户
        /// </summary>
        /// <param name="response"></param>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void EntrustDeal(object response)
        {
            // A stock deal is matched by a key of the current working day followed by the entrust
            // number; deals not registered under that key are only logged.
            if (response is StockEntrustQueryResponse)
            {
                //单笔成交回报，处理成交回报
                //持仓数量

                var entrust = (StockEntrustQueryResponse)response;

                //查找买入卖出方向
                if (!_container.TradeAdapter.FutureToSpotDict.ContainsKey(DateTime.Now.ToWorkDay().ToString() + entrust.EntrustNo))
                {
                    SELLAFENUserContext.Logger.LogInfo("委托号:" + entrust.EntrustNo + " 状态:" + entrust.EntrustStatus.ToString() + " 批次号" + entrust.BatchNo.ToString());
                    return;
                }
                // The batch number found for the entrust identifies the template, so deals of
                // other templates are skipped.
                int batchinfo = _container.TradeAdapter.FutureToSpotDict[DateTime.Now.ToWorkDay().ToString() + entrust.EntrustNo];
                //需要匹配模板批次号

                if (_template != null && _container.TradeAdapter.GetTemplateID(batchinfo) == _template.templateSetting.TemplateID)
                {
                    // With a build direction of FutureShortCloeLong or SpotLongFutureShortBuild a
                    // buy belongs to the build side and a sell to the close side; any other
                    // direction swaps the sides.
                    if (entrust.EntrustBS == EntrustBS.Buy)
                    {
                        if (_template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.FutureShortCloeLong || _template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.SpotLongFutureShortBuild)
                        {
                            //现货买入
                            if (Buildedic.ContainsKey(entrust.StockCode))
                            {
                                Buildedic[entrust.StockCode].UpdateDic(entrust); ;
                            }
                        }
                        else
                        {
                            if (Closedic.ContainsKey(entrust.StockCode))
                            {
                                Closedic[entrust.StockCode].UpdateDic(entrust); ;
                            }
                        }
                    }
                    else //卖出
                    {
                        if (_template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.FutureShortCloeLong || _template.templateSetting.BuildCloseSetting.BuildFutureDirection == FutureDirections.SpotLongFutureShortBuild)
                        {
                            //现货卖出
                            if (Closedic.ContainsKey(entrust.StockCode))
                            {
                                Closedic[entrust.StockCode].UpdateDic(entrust);
                            }
                        }
                        else
                        {
                            if (Buildedic.ContainsKey(entrust.StockCode))
                            {
                                Buildedic[entrust.StockCode].UpdateDic(entrust); ;
                            }
                        }
                    }
                }
            }
            if (response is FutureEntrustQueryResponse)
            {
                var future = (FutureEntrustQueryResponse)response;
                // Future deals use their own key instead of the day plus entrust number used for
                // stocks.
                string FutureKey = future.GetFutureKey();
                if (_container.TradeAdapter.FutureToSpotDict.ContainsKey(FutureKey))
                {
                    //查找买入卖出方向
                    FutureDirections direc = EnumHelper.ConvertFutureDirectin(future.FuturesDirection, future.EntrustBS);
                    int batchinfo = _container.TradeAdapter.FutureToSpotDict[FutureKey];

                    if (_template != null && _container.TradeAdapter.GetTemplateID(batchinfo) == _template.templateSetting.TemplateID)
                    {
                        // The entrust date is replaced with today's date as an eight-digit
                        // year-month-day integer before the monitor takes the deal.
                        future.EntrustDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                        // Deals in the template's build direction go to BuildFuture; every other
                        // direction counts as closing.
                        if (_template.templateSetting.BuildCloseSetting.BuildFutureDirection == direc)
                        {
                            //买入
                            BuildFuture.UpdateDic(future);
                        }
                        else
                        {
                            ClosedFuture.UpdateDic(future);
                        }
                    }
                }
            }
        }
        #region Live4 Task
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateHoldList()
        {
            // Nothing to update until a container exists and both sides have codes; at least one
            // empty side also skips the update.
            if (_container == null || Buildedic == null || Closedic == null || Buildedic.Count == 0 || Closedic.Count == 0) return;
            try
            {
                // The hold list belongs to a UI region, so it is read on the dispatcher thread;
                // Invoke waits until the copy is finished.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var holds = _container.TradeMonitorRegion.SecuHoldMonitorRegion.HoldInfos;
                    if (holds == null) return;
                    foreach (var hold in holds)
                    {
                        // A code tracked on both sides gets the same hold amount on each.
                        if (Buildedic.ContainsKey(hold.StockCode))
                        {
                            Buildedic[hold.StockCode].HoldAmount = hold.HoldAmount;
                        }

                        if (Closedic.ContainsKey(hold.StockCode))
                        {
                            Closedic[hold.StockCode].HoldAmount = hold.HoldAmount;
                        }
                    }
                });
            }
            catch (Exception ex)
            {

            }
        }
        #endregion


        /// <summary>
        /// 永久保存持仓信息
        /// </summary>
        /// <param name="path"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(string path)
        {

        }

        /// <summary>
        /// 一键清空button事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Clears the template's orders in the order region first, then zeroes the local counts
            // and writes the emptied state.
            _container.OrderActionRegion.ClearTemplate(_template.templateSetting.TemplateID);
            ResetTemplate(_template);
            Save();
        }

        /// <summary>
        /// 是否为建仓方向，原因在于按正向和反向下单时
        /// </summary>
        /// <param name="EntrustBs"></param>
        /// <param name="buildFutureDirection"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsBuildDirection(char EntrustBs, FutureDirections buildFutureDirection)
        {
            // With EntrustBs '2' the result is true only for the two listed build directions; any
            // other value inverts it, for example FutureShortCloeLong with '1' gives false.
            if (EntrustBs == '2')
            {
                if (buildFutureDirection == FutureDirections.FutureShortCloeLong || buildFutureDirection == FutureDirections.SpotLongFutureShortBuild)
                    return true;
                else
                    return false;
            }
            else
            {
                if (buildFutureDirection == FutureDirections.FutureShortCloeLong || buildFutureDirection == FutureDirections.SpotLongFutureShortBuild)
                    return false;
                else
                    return true;
            }

        }


        #region Dispose
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The event handle is the only resource released here.
                    resetOrCurrentValueUpdateEvent?.Dispose();
                }

                disposedValue = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Dropping the template makes EntrustDeal ignore all further responses, even before
            // disposal completes.
            _template = null;
            Dispose(disposing: true);
        }

        #endregion
    }
}
