/*
 * Drives a plugin page where the user defines buy entries for a stock at one, three or five
 * levels, sends them to the quantization API under module "24", and starts or stops a server-side
 * trade that watches them. A one-shot timer re-arms itself on every tick. Each tick polls the
 * trade status, then either rebuilds the whole entry list or refreshes only the order and monitor
 * states. The IsIdle flag keeps rebuilds, status polls and deletes from overlapping. strTradeID
 * carries the running trade's id from start or status query to stop and cleanup. Per-level gaps
 * and amounts are derived when inputs change, and entries round-trip through comma-separated text
 * files.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// MEF exports this under a contract name as an IPlugin. NonShared makes the container build a
    /// fresh instance for each import, so each page instance has its own timer, entry list and
    /// trade id.
    /// </summary>
    [Export("QuantizationQuareLioMABuyViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationQuareLioMABuyViewModel : Plugin
    {
        /// <summary>
        /// One-shot System.Threading.Timer. OnOpened creates it disabled, and StartTimer re-arms it
        /// with a single due time, so each tick schedules the next rather than running on a fixed
        /// period.
        /// </summary>
        private Timer monitorTimer;
        /// <summary>
        /// Serializes OnMonitorDataRefresh. Ticks run on thread-pool threads, and a tick pulled
        /// forward by RefreshData while another is still running waits here instead of running
        /// alongside it.
        /// </summary>
        private readonly object tickLock = new object();
        /// <summary>
        /// Id of the server-side trade, set by MonitorCommand_Add or by the status query while
        /// state "0" is reported. StopMonitor stops and deletes that trade. GetApiGetMonitorState
        /// clears the field only after a pass in which no row still shows the running status text.
        /// </summary>
        private string strTradeID;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationQuareLioMABuyViewModel()
        {
            // The collection exists before OnOpened, so bindings and the first timer tick never
            // see a null list.
            QuareLioMonitorBuyDataInfos = new ObservableCollection<QuareLioMonitorBuyDataModel>();
        }

        /// <summary>
        /// Runs when the page opens. Defaults, saved configuration and account funds are loaded
        /// synchronously on the calling thread before polling starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // Local defaults and saved settings must be in place before the first tick, because
            // that tick's RefreshMonitorData may overwrite OpenProportion and the limit fields
            // with values from the server.
            InitializeData();
            InitializeTotalCash();
            // Later fund updates arrive through the event aggregator and replace the TotalCash and
            // EnableCash values fetched just above.
            Bribebex.WPF.Core.IoC.Get<IEventAggregator>()
                .GetEvent<PubSubEvent<QuantizationTradeFundMessage>>()
                .Subscribe(HandleTradeFundMessage);

            // On a reopened page the timer already exists and keeps its current schedule, so no
            // second timer is created.
            if (monitorTimer == null)
            {
                // A due time and period of -1 (Timeout.Infinite) create the timer disabled, so the
                // callback cannot fire before monitorTimer is assigned. StartTimer(0) then runs
                // the first tick at once on a pool thread.
                monitorTimer = new Timer(OnMonitorDataRefresh, null, -1, -1);
                StartTimer(0);
            }
        }

        /// <summary>
        /// 初始化页面数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeData()
        {
            // The three- and five-level input panel starts hidden with neither option checked.
            // ShareSelect and BackSelect toggle these same three properties.
            VisibilityStatus = System.Windows.Visibility.Hidden.ToString();
            IsFT3Checked = false;
            IsFT5Checked = false;
            // Defaults: a single level and basis 5, the first branch in AddData. Monitor state "2"
            // makes MonitorManage do nothing until the first status query replaces it.
            LevelType = 1;
            BuyBasic = 5;
            MonitorState = "2";
            MonitorPrompt = "";
            IsCanModify = false;

            // The inputs are zeroed here. The per-level gaps and amounts below are reset
            // explicitly rather than left to SetLevel1Data and PrePriceChanged.
            OverflowPrice = 0;
            PrePrice = 0.0;
            TriPriceGap = 0.0;

            TriPriceGap31 = 0.0;
            TriPriceGap32 = 0.0;
            TriPriceGap33 = 0.0;

            TriPriceGap51 = 0.0;
            TriPriceGap52 = 0.0;
            TriPriceGap53 = 0.0;
            TriPriceGap54 = 0.0;
            TriPriceGap55 = 0.0;

            // Default three-level weights 1:2:6 split the amount into 1/9, 2/9 and 6/9. With
            // PrePrice 900, PrePriceChanged gives 100, 200 and 600.
            PositionRatio31 = 1;
            PositionRatio32 = 2;
            PositionRatio33 = 6;

            // Default five-level weights 1:1:1:2:2 sum to 7, so an amount of 700 becomes 100, 100,
            // 100, 200 and 200.
            PositionRatio51 = 1;
            PositionRatio52 = 1;
            PositionRatio53 = 1;
            PositionRatio54 = 2;
            PositionRatio55 = 2;

            PrePrice31 = 0.0;
            PrePrice32 = 0.0;
            PrePrice33 = 0.0;

            PrePrice51 = 0.0;
            PrePrice52 = 0.0;
            PrePrice53 = 0.0;
            PrePrice54 = 0.0;
            PrePrice55 = 0.0;

            //读取保存的数据
            var curConfig = QuantizationStatic.UserConfig?.GetItem("OpenProportion");
            // With no saved key, the proportion defaults to 100 and is written back so later opens
            // find it.
            if (curConfig == null)
            {
                OpenProportion = 100;
                QuantizationStatic.UserConfig?.SetItem("OpenProportion", "100");
            }
            else
            {
                // TryParse sets iRet to 0 when parsing fails, replacing the 100 initializer. An
                // unparsable saved value therefore loads as 0, not 100.
                int iRet = 100;
                int.TryParse(curConfig.Value, out iRet);
                OpenProportion = iRet;
            }


            // One config item holds all the limit settings: its value is the on/off flag, and its
            // attributes hold LimitDifCount and MaxCount.
            curConfig = QuantizationStatic.UserConfig?.GetItem("IsCheckedLimit");
            if (curConfig == null)
            {
                IsCheckedLimit = false;
                LimitDifCount = 1;
                MaxCount = 1;

                // SetItem is reached through ?., so cC is null when no UserConfig exists. The two
                // attributes are written only when the item came back.
                var cC = QuantizationStatic.UserConfig?.SetItem("IsCheckedLimit", "0");
                if (cC != null)
                {
                    cC.SetAttribute("LimitDifCount", "1");
                    cC.SetAttribute("MaxCount", "1");
                }

                QuantizationStatic.UserConfigSave();
            }
            else
            {
                // Any nonzero flag means enabled. iRet is reused across the three parses, and each
                // failing TryParse resets it to 0, so a missing attribute loads as 0.
                var iRet = 0;
                int.TryParse(curConfig.Value, out iRet);
                IsCheckedLimit = iRet == 0 ? false : true;


                int.TryParse(curConfig.GetAttribute("LimitDifCount"), out iRet);
                LimitDifCount = iRet;

                int.TryParse(curConfig.GetAttribute("MaxCount"), out iRet);
                MaxCount = iRet;
            }
        }

        /// <summary>
        /// 启动监控
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonitorCommand_Add()
        {
            // The selected ids are gathered into a string that starts and ends with a comma, such
            // as ",A,B1,B2,". Only checked rows whose status is not "2" count. A single-level row
            // adds its own Id, because multi-level rows have an empty Id. Each detail whose status
            // is not "2" adds its DetailId.
            string ids = ",";
            foreach (var aqc in QuareLioMonitorBuyDataInfos)
            {
                if (aqc.IsChecked == true && aqc.OrderStatus != "2")
                {
                    if (aqc.LevelTypeInt == "1")
                    {
                        ids += aqc.Id + ",";
                    }

                    foreach (var im in aqc.Details)
                    {
                        if (im.DetailOrderStatus != "2")
                        {
                            ids += im.DetailId + ",";
                        }
                    }
                }
            }

            // If the string is still only the leading comma, no row or detail qualified.
            if (ids == ",")
            {
                MessageBox.Error("没有可以监控的单据！", "错误");
                return;
            }
            // This drops the last character and appends a comma again, so the string keeps the
            // comma-wrapped shape it was built with.
            ids = ids.Substring(0, ids.Length - 1) + ",";

            // State "2" is set before the background work starts. MonitorManage then ignores
            // further clicks until the next status query sets a new state.
            MonitorState = "2";
            MonitorPrompt = "执行停止监控中，请稍等...";

            // The proportion and limit settings are stored before any request is made, so they
            // persist even if the API calls below fail.
            QuantizationStatic.UserConfig?.SetItem("OpenProportion", OpenProportion);
            var cC = QuantizationStatic.UserConfig?.SetItem("IsCheckedLimit", IsCheckedLimit ? 1 : 0);
            if (cC != null)
            {
                cC.SetAttribute("LimitDifCount", LimitDifCount.ToString());
                cC.SetAttribute("MaxCount", MaxCount.ToString());
            }


            // When the limit is unchecked, both limits go to the server as 0. The stored
            // LimitDifCount and MaxCount still keep the user's values.
            int limitDifCount = IsCheckedLimit ? LimitDifCount : 0;
            int maxCount = IsCheckedLimit ? MaxCount : 0;
            QuantizationStatic.UserConfigSave();
            // The API calls run on a pool thread. The lambda reads OpenProportion when it runs,
            // not when the task is queued.
            Task.Run(() =>
            {
                // There are three steps: store the module parameters with the selected ids, create
                // a strategy, then add a trade on it. When the strategy or trade step fails, the
                // module is rewritten with ids "0,". RefreshData runs after every branch so the
                // new state is fetched within 100 ms.
                var aRet = QuantizationStatic.GetApi().MATemplateModuleAdd("24", (int)OpenProportion, limitDifCount, maxCount, ids);
                if (aRet.ErrorNo == 0)
                {
                    var aAsrt = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("404");
                    if (aAsrt.ErrorNo == 0 && aAsrt.Result != null)
                    {
                        string strStrategyID = aAsrt.Result.strategy_id;
                        if (strStrategyID != null && strStrategyID != "")
                        {
                            // Unlike the other calls, AddTrade reports through Status and Message
                            // rather than ErrorNo and ErrorInfo. On "Success", Message carries the
                            // value kept in strTradeID.
                            QuantizationApiResultEx aApiExt = QuantizationStatic.GetApi().AddTrade("不开盘监控" + DateTime.Now.ToString(), "24", strStrategyID, "0", "星河不开盘监控策略", null, null, "3", null, "0", "0", null);
                            if (aApiExt.Status == "Success")
                            {
                                //保存策略ID，后续停止监控时使用
                                strTradeID = aApiExt.Message;
                            }
                            else
                            {
                                strTradeID = null;

                                //删除已设置好的监控配置
                                QuantizationStatic.GetApi().MATemplateModuleAdd("24", (int)OpenProportion, limitDifCount, maxCount, "0,");
                                MessageBox.Error("增加交易交易单失败：" + aApiExt.Message, "错误");
                            }
                        }
                    }
                    else
                    {
                        //删除已设置好的监控配置
                        QuantizationStatic.GetApi().MATemplateModuleAdd("24", (int)OpenProportion, limitDifCount, maxCount, "0,");
                        MessageBox.Error("增加监控交易单失败：" + aAsrt.ErrorInfo, "错误");
                    }
                }
                else
                {
                    MessageBox.Error("设置监控参数 失败：" + aRet.ErrorInfo, "错误");
                }

                RefreshData();
            });
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonitorCommand_Stop()
        {
            // State "2" keeps MonitorManage from starting another stop or start while StopMonitor
            // runs on a pool thread.
            MonitorState = "2";
            MonitorPrompt = "执行监控参数刷新中，请稍等...";
            Task.Run(() => { StopMonitor(); });
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopMonitor()
        {
            // The trade is deleted only after it stops successfully. strTradeID is left set either
            // way, so GetApiGetMonitorState can run its cleanup once the server reports a state
            // other than "0".
            var aRet = QuantizationStatic.GetApi().StopTrade(strTradeID);
            if (aRet.Status == "Success")
            {
                QuantizationStatic.GetApi().DeleteTrade(strTradeID);
            }
            else
            {
                MessageBox.Error("策略停止失败：" + aRet.Message, "错误");
            }

            // This schedules a tick in 100 ms instead of refreshing inline, so the refresh runs
            // under tickLock like every other tick.
            RefreshData();
        }
        
        /// <summary>
        /// 初始化账户资金
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeTotalCash()
        {
            // A failed fund query leaves both values null. That blocks import and export, makes
            // TotalCashProportionChanged return early, and makes the proportion derived in
            // PrePriceChanged null.
            var aRet = QuantizationStatic.GetApi().TemplateQueryAccountFund();
            if (aRet.ErrorNo == 0 && aRet.Result != null)
            {
                TotalCash = aRet.Result.total_asset;
                EnableCash = aRet.Result.enable_balance;
            }
            else
            {
                TotalCash = null;
                EnableCash = null;
            }
        }

        /// <summary>
        /// 获取监控信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetApiTemplateParamsQuery()
        {
            // IsIdle is a check-then-set guard shared with RefreshMonitorData and DeleteData. A
            // call that arrives while another holds it returns without doing anything.
            if (!IsIdle) return;
            IsIdle = false;
            // Statuses are updated in place; no rows are added or removed. Rows are matched on
            // creation time, stock and level type. A level "1" record updates its row directly,
            // while a level "3" or "5" record updates the detail whose DetailId equals the
            // record's id. Records with no matching row wait for the next full rebuild.
            var aRet = QuantizationStatic.GetApi().TemplateParamsQuery("24", "0");
            if (aRet.ErrorNo == 0 && aRet.Result.ma_stock_list != null)
            {
                int nCounts = aRet.Result.ma_stock_list.Count;
                for (int i = 0; i < nCounts; i++)
                {
                    var info = aRet.Result.ma_stock_list[i];

                    if (info.level_type == "1")
                    {
                        //查找对应的基础数据
                        var aqc = QuareLioMonitorBuyDataInfos.FirstOrDefault(d => d.CreateTime == info.create_time &&
                                                                               d.StockCode == info.stock &&
                                                                               d.LevelTypeInt == info.level_type);
                        if (aqc != null)
                        {
                            if (aqc.OrderStatus != info.order_status)
                            {
                                aqc.OrderStatus = info.order_status;
                            }

                            // Status "2" clears the monitor status text. Any other status mirrors
                            // the server's ob_status.
                            if (aqc.OrderStatus == "2")
                            {
                                aqc.ObStatus = "";
                            }
                            else
                            {
                                if (aqc.ObStatus != info.ob_status)
                                {
                                    aqc.ObStatus = info.ob_status;
                                }
                            }
                        }
                    }
                    else if (info.level_type == "3" || info.level_type == "5")
                    {
                        //查找对应的基础数据
                        var aqc = QuareLioMonitorBuyDataInfos.FirstOrDefault(d => d.CreateTime == info.create_time &&
                                                                               d.StockCode == info.stock &&
                                                                               d.LevelTypeInt == info.level_type);
                        if (aqc != null)
                        {
                            if (aqc.Details != null)
                            {
                                // A multi-level row holds several records, so the record's own id
                                // picks the detail.
                                var im = aqc.Details.FirstOrDefault(d => d.DetailId == info.id);
                                if (im != null)
                                {
                                    if (im.DetailOrderStatus != info.order_status)
                                    {
                                        im.DetailOrderStatus = info.order_status;
                                    }

                                    if (im.DetailOrderStatus == "2")
                                    {
                                        im.DetailObStatus = "";
                                    }
                                    else
                                    {
                                        if (im.DetailObStatus != info.ob_status)
                                        {
                                            im.DetailObStatus = info.ob_status;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Detail changes are rolled up into their parent rows before IsIdle is released.
            UgtUdpStateCheck();

            IsIdle = true;
        }

        /// <summary>
        /// 刷新监控信息 包括新增和删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshMonitorData()
        {
            // Rebuilds the list from the server. It runs when the list is empty and after adds,
            // deletes and imports. Selection is reset because every row is recreated unchecked.
            if (!IsIdle) return;
            IsIdle = false;
            IsSelectedAll = false;

            foreach (var aqc in QuareLioMonitorBuyDataInfos)
            {
                // Details are cleared on this thread, while the collection clear is sent to the UI
                // thread through Execute.OnUIThread. The 500 ms sleep follows the queued clear.
                aqc.Details.Clear();
            }
            Execute.OnUIThread(() => QuareLioMonitorBuyDataInfos.Clear());
            Thread.Sleep(500);

            // These capture the module settings from the first record only, tracked by bStart.
            // After the loop they may replace the page's base configuration.
            int? PositionRatio = 0;
            int? MaxCnt = 0;
            int? AcceptDif = 0;
            bool IsCheck = false;
            bool bStart = true;

            var aRet = QuantizationStatic.GetApi().TemplateParamsQuery("24", "0");
            if (aRet.ErrorNo == 0 && aRet.Result.ma_stock_list != null)
            {
                int nCounts = aRet.Result.ma_stock_list.Count;
                for (int i = 0; i < nCounts; i++)
                {
                    var info = aRet.Result.ma_stock_list[i];

                    bool bCreateNewInfos = false;
                    // Level "1" records never match, so each becomes its own row. A level "3" or
                    // "5" record with the same creation time, stock and level as an existing row
                    // is merged into that row as another detail. For example, a five-level entry
                    // comes back as five records sharing a create_time and becomes one row with
                    // five details.
                    var aqc = QuareLioMonitorBuyDataInfos.FirstOrDefault(d => info.level_type != "1" &&
                                                                           d.CreateTime == info.create_time &&
                                                                           d.StockCode == info.stock &&
                                                                           d.LevelTypeInt == info.level_type);
                    if (aqc == null)
                    {
                        bCreateNewInfos = true;
                        aqc = new QuareLioMonitorBuyDataModel();
                    }

                    if (info.level_type == "1")
                    {
                        aqc.IsChecked = false;
                        aqc.Id = info.id;
                        aqc.StockCode = info.stock;
                        aqc.StockName = info.stock_name;
                        aqc.TriPriceGap = info.spread_rate;
                        if (info.premium_price.HasValue)
                        {
                            // The premium is stored in hundredths and truncated to int, so 0.5
                            // becomes 50. AddData and ImportData multiply by 0.01 when sending.
                            aqc.OverflowPrice = (int)(info.premium_price * 100.0);
                        }
                        aqc.OrderBalance = info.order_balance;
                        aqc.OrderStatus = info.order_status;
                        // Rows with status "2" show no monitor status, the same rule the status
                        // poll applies.
                        aqc.ObStatus = aqc.OrderStatus == "2" ? "" : info.ob_status;
                        aqc.LevelTypeInt = info.level_type;
                        aqc.LevelType = "档位1";
                        aqc.BuyBasic = info.trade_ob;
                        aqc.CreateTime = info.create_time;

                        if (bStart)
                        {
                            PositionRatio = info.position_ratio != null ? (int?)info.position_ratio : null;
                            AcceptDif = info.limit_dif_count;
                            MaxCnt = info.max_count;
                            if (AcceptDif != null && AcceptDif != 0)
                            {
                                IsCheck = true;
                            }
                            bStart = false;
                        }
                    }
                    else
                    {
                        // A row with no details is new, so it is filled from this first record. Id
                        // stays empty, and the gap and premium stay null for the pass after the
                        // loop. Later records of the same group only add their order_balance to
                        // the row's total.
                        if (aqc.Details.Count <= 0)
                        {
                            aqc.IsChecked = false;
                            aqc.Id = "";
                            aqc.StockCode = info.stock;
                            aqc.StockName = info.stock_name;
                            // The gap and premium are left null on purpose: the post-loop pass
                            // treats a null gap as "not yet taken from any detail".
                            aqc.TriPriceGap = null;
                            aqc.OverflowPrice = null;
                            aqc.OrderBalance = info.order_balance;
                            aqc.OrderStatus = "";
                            aqc.ObStatus = "";
                            aqc.LevelTypeInt = info.level_type;
                            if (info.level_type == "3")
                            {
                                aqc.LevelType = "档位3";
                            }
                            else if (info.level_type == "5")
                            {
                                aqc.LevelType = "档位5";
                            }
                            aqc.BuyBasic = info.trade_ob;
                            aqc.CreateTime = info.create_time;

                            if (bStart)
                            {
                                PositionRatio = info.position_ratio != null ? (int?)info.position_ratio : null;
                                AcceptDif = info.limit_dif_count;
                                MaxCnt = info.max_count;
                                if (AcceptDif != null && AcceptDif != 0)
                                {
                                    IsCheck = true;
                                }
                                bStart = false;
                            }
                        }
                        else
                        {
                            // The total grows only when both sides have a value. A null on either
                            // side leaves it unchanged.
                            if (aqc.OrderBalance != null && info.order_balance != null)
                            {
                                aqc.OrderBalance += info.order_balance;
                            }
                        }

                        // Each record becomes a detail with its own id, amount, status, gap and
                        // premium. Status polling and deletion address it by DetailId.
                        var im = new QuareLioMonitorBuyDataDetailModel();
                        im.DetailCreateTime = "";
                        im.DetailId = info.id;
                        im.DetailOrderBalance = info.order_balance;
                        im.DetailOrderStatus = info.order_status;
                        im.DetailObStatus = im.DetailOrderStatus == "2" ? "" : info.ob_status;
                        if (info.premium_price.HasValue)
                        {
                            im.DetailOverflowPrice = (int?)(info.premium_price * 100.0);
                        }
                        im.DetailStockCode = info.stock;
                        im.DetailStockName = info.stock_name;
                        im.DetailLevelType = "";
                        im.DetailBuyBasic = "";
                        im.DetailTriPriceGap = info.spread_rate;

                        if (!aqc.Details.Contains(im))
                        {
                            aqc.Details.Add(im);
                        }
                    }
                        
                    // Only newly created rows are added, and the add is sent to the UI thread.
                    // Merged records went into an existing row's details.
                    if (bCreateNewInfos && !QuareLioMonitorBuyDataInfos.Contains(aqc))
                    {
                        Execute.OnUIThread(() => QuareLioMonitorBuyDataInfos.Add(aqc));
                    }
                }
            }

            //过滤显示统一显示第一个分档的内容
            foreach (var aqc in QuareLioMonitorBuyDataInfos)
            {
                // A multi-level row shows the largest gap among its details and the premium of the
                // detail that first supplied a gap. For example, detail gaps 9, 5 and 1 display as
                // 9.
                if (aqc.LevelTypeInt != "1")
                {
                    foreach (var im in aqc.Details)
                    {
                        if (aqc.TriPriceGap == null)
                        {
                            aqc.OverflowPrice = im.DetailOverflowPrice;
                            aqc.TriPriceGap = im.DetailTriPriceGap;
                        }
                        else if (im.DetailTriPriceGap != null)
                        {
                            if ((aqc.TriPriceGap < im.DetailTriPriceGap) && (aqc.TriPriceGap != null) && (im.DetailTriPriceGap != null))
                            {
                                aqc.TriPriceGap = im.DetailTriPriceGap;
                            }
                        }
                    }
                }
            }

            // The roll-up runs after all details are attached, so parent statuses reflect every
            // record.
            UgtUdpStateCheck();

            // Server settings replace local ones only when the page is not editable. The status
            // query makes it non-editable in state "0" or after a failure, and it starts out that
            // way. PositionRatio stays 0 when no records came back. It is null when the first
            // record had no ratio, and a null also passes this check.
            if (PositionRatio != 0 && !IsCanModify)
            {
                OpenProportion = PositionRatio;

                if (AcceptDif != null)
                {
                    LimitDifCount = (int)AcceptDif;
                }

                if (MaxCnt != null)
                {
                    MaxCount = (int)MaxCnt;
                }

                IsCheckedLimit = IsCheck;
            }

            IsIdle = true;
        }

        /// <summary>
        /// 根据明细汇总分档数据的委托状态和监控状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UgtUdpStateCheck()
        {
            // For each multi-level row, OrderStatus becomes the details' shared status when they
            // all agree, "1" when they differ, and "-" when there are none. ObStatus is empty when
            // the result is "2"; otherwise it is the first non-empty detail ObStatus. For example,
            // detail statuses 2, 2, 0 give "1", and 2, 2, 2 give "2".
            foreach (var d in QuareLioMonitorBuyDataInfos)
            {
                if (d.LevelTypeInt != "1")
                {
                    d.OrderStatus = "-";
                    foreach (var dTmp in d.Details)
                    {
                        if (d.OrderStatus != dTmp.DetailOrderStatus)
                        {
                            d.OrderStatus = dTmp.DetailOrderStatus;
                            break;
                        }
                    }

                    if (d.OrderStatus != "-")
                    {
                        foreach (var dTmp in d.Details)
                        {
                            if (d.OrderStatus != dTmp.DetailOrderStatus)
                            {
                                d.OrderStatus = "1";
                                break;
                            }
                        }
                    }

                    d.ObStatus = "";
                    if (d.OrderStatus != "2")
                    {
                        foreach (var dTmp in d.Details)
                        {
                            if (dTmp.DetailObStatus != "")
                            {
                                d.ObStatus = dTmp.DetailObStatus;
                                break;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 监控数据刷新
        /// </summary>
        /// <param name="a"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMonitorDataRefresh(object a)
        {
            // Each tick refreshes the monitor state first, which may also run cleanup and a status
            // poll. It then rebuilds an empty list, or polls statuses only while the page is not
            // editable. Finally it re-arms the timer for 30 seconds.
            lock (tickLock)
            {
                GetApiGetMonitorState();

                if (QuareLioMonitorBuyDataInfos.Count <= 0)
                {
                    RefreshMonitorData();
                }
                else if (!IsCanModify)
                {
                    GetApiTemplateParamsQuery();
                }

                StartTimer(30000);
            }
        }

        /// <summary>
        /// 启动监控定时刷新
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTimer(int ms = 30000)
        {
            // A period of -1 keeps the timer one-shot. A value of 0 fires at once, and RefreshData
            // uses 100. Before OnOpened creates the timer, this call does nothing.
            monitorTimer?.Change(ms, -1);
        }


        /// <summary>
        /// 根据最大跌幅计算档位3和档位5的跌幅
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLevel1Data()
        {
            // Spreads the maximum gap into evenly spaced lower levels. The three-level set steps
            // down by 0.444…× the gap, the five-level set by 0.24× the gap. A gap of 9 gives 9, 5,
            // 1, and a gap of 10 gives 10, 7.6, 5.2, 2.8, 0.4. A null gap leaves every derived gap
            // null, and 0 gives zeros.
            double d = 0;
            if (TriPriceGap != null)
            {
                if (TriPriceGap != 0)
                {
                    d = 0.4444444444444444 * (double)(TriPriceGap);
                }
            }
            TriPriceGap31 = TriPriceGap;         // level 1;    TriPriceGap(%)(最大跌幅)
            TriPriceGap32 = (TriPriceGap - d);   // level 2;    TriPriceGap(%)(最大跌幅)
            TriPriceGap33 = (TriPriceGap - 2 * d);   // level 3;    TriPriceGap(%)(最大跌幅)


            d = 0;
            if (TriPriceGap != null)
            {
                if (TriPriceGap != 0)
                {
                    d = 0.24 * (double)(TriPriceGap);
                }
            }
            TriPriceGap51 = TriPriceGap;     // level 1;    TriPriceGap(%)(最大跌幅)
            TriPriceGap52 = (TriPriceGap - d);           // level 2;    TriPriceGap(%)(最大跌幅)
            TriPriceGap53 = (TriPriceGap - 2 * d);   // level 3;    TriPriceGap(%)(最大跌幅)
            TriPriceGap54 = (TriPriceGap - 3 * d);   // level 4;    TriPriceGap(%)(最大跌幅)
            TriPriceGap55 = (TriPriceGap - 4 * d);   // level 5;    TriPriceGap(%)(最大跌幅)
        }


        /// <summary>
        /// 价格改变后的参数处理
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrePriceChanged()
        {
            // A cleared amount counts as 0 before anything is derived from it.
            if (PrePrice == null)
            {
                PrePrice = 0;
            }

            //根据金额反算比例
            double? btnValue = (PrePrice * 100.0) / TotalCash;
            // Back-calculates the amount as a percent of TotalCash, so 5000 of 100000 gives 5. A
            // null TotalCash makes it null. TotalCashProportion's setter is wired to
            // TotalCashProportionChanged, so the value is assigned only when it differs.
            if (TotalCashProportion != btnValue)
            {
                TotalCashProportion = (PrePrice * 100.0) / TotalCash;
            }



            // The amount is split by weight. If any nullable weight is null the sum is null, and
            // the per-level amounts keep their old values, as they also do when the weights sum to
            // 0 or less.
            int? Ratio = PositionRatio31 + PositionRatio32 + PositionRatio33;
            if (Ratio != null)
            {
                if (Ratio > 0)
                {
                    PrePrice31 = ((double)PrePrice * (double)PositionRatio31) / Ratio;      // level 1;  PrePrice31(单价)
                    PrePrice32 = ((double)PrePrice * (double)PositionRatio32) / Ratio;      // level 2;  PrePrice32(单价)
                    PrePrice33 = ((double)PrePrice * (double)PositionRatio33) / Ratio;      // level 3;  PrePrice33(单价)
                }
            }

            // The five-level split follows the same rule. With weights 1:1:1:2:2 and an amount of
            // 1400, the levels get 200, 200, 200, 400 and 400.
            Ratio = PositionRatio51 + PositionRatio52 + PositionRatio53 + PositionRatio54 + PositionRatio55;
            if (Ratio != null)
            {
                if (Ratio > 0)
                {
                    PrePrice51 = ((double)PrePrice * (double)PositionRatio51) / Ratio;      // level 1;  PrePrice51(单价)
                    PrePrice52 = ((double)PrePrice * (double)PositionRatio52) / Ratio;      // level 2;  PrePrice52(单价)
                    PrePrice53 = ((double)PrePrice * (double)PositionRatio53) / Ratio;      // level 3;  PrePrice53(单价)
                    PrePrice54 = ((double)PrePrice * (double)PositionRatio54) / Ratio;      // level 4;  PrePrice54(单价)
                    PrePrice55 = ((double)PrePrice * (double)PositionRatio55) / Ratio;      // level 5;  PrePrice55(单价)
                }
            }
        }


        /// <summary>
        /// 资金比例或仓位比例改变后的参数处理
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TotalCashProportionChanged()
        {
            // Runs when the proportion or any position weight changes. A null proportion counts as
            // 0. Without TotalCash nothing is recomputed, including the per-level split.
            if (TotalCashProportion == null)
            {
                TotalCashProportion = 0;
            }

            if (TotalCash == null)
            {
                return;
            }

            //根据比例反算金额
            double btnValue = ((double)TotalCashProportion / 100.0) * ((double)TotalCash);
            // Amount = proportion percent of TotalCash, so 5% of 100000 is 5000. PrePrice is
            // assigned only when it differs, which keeps PrePriceChanged from running again for
            // the same value.
            if (PrePrice != btnValue)
            {
                PrePrice = ((double)TotalCashProportion / 100.0) * ((double)TotalCash);
            }

            // This repeats the split from PrePriceChanged, so editing a weight updates the level
            // amounts even when PrePrice itself does not change.
            int? Ratio = PositionRatio31 + PositionRatio32 + PositionRatio33;
            if (Ratio != null)
            {
                if (Ratio > 0)
                {
                    PrePrice31 = ((double)PrePrice * (double)PositionRatio31) / Ratio;      // level 1;  PrePrice31(单价)
                    PrePrice32 = ((double)PrePrice * (double)PositionRatio32) / Ratio;      // level 2;  PrePrice32(单价)
                    PrePrice33 = ((double)PrePrice * (double)PositionRatio33) / Ratio;      // level 3;  PrePrice33(单价)
                }
            }

            Ratio = PositionRatio51 + PositionRatio52 + PositionRatio53 + PositionRatio54 + PositionRatio55;
            if (Ratio != null)
            {
                if (Ratio > 0)
                {
                    PrePrice51 = ((double)PrePrice * (double)PositionRatio51) / Ratio;      // level 1;  PrePrice51(单价)
                    PrePrice52 = ((double)PrePrice * (double)PositionRatio52) / Ratio;      // level 2;  PrePrice52(单价)
                    PrePrice53 = ((double)PrePrice * (double)PositionRatio53) / Ratio;      // level 3;  PrePrice53(单价)
                    PrePrice54 = ((double)PrePrice * (double)PositionRatio54) / Ratio;      // level 4;  PrePrice54(单价)
                    PrePrice55 = ((double)PrePrice * (double)PositionRatio55) / Ratio;      // level 5;  PrePrice55(单价)
                }
            }
        }


        /// <summary>
        /// 监控数据列表
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<QuareLioMonitorBuyDataModel> QuareLioMonitorBuyDataInfos
        {
            // The bound row list. Row fields and details are changed from pool threads, while Add
            // and Clear on the collection go through the UI thread.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue<ObservableCollection<QuareLioMonitorBuyDataModel>>(() => QuareLioMonitorBuyDataInfos);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => QuareLioMonitorBuyDataInfos, value);
        }

        /// <summary>
        /// 是否处于可修改状态
        /// 默认为false
        /// </summary>
        public bool IsCanModify
        {
            // GetApiGetMonitorState makes this true for any state other than "0". While it is
            // false, ticks poll statuses and a rebuild may replace the base configuration with
            // server values.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IsCanModify);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IsCanModify, value);
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            // A rebuild clears this. IsCheckedChanged sets it again only when every row is
            // checked.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IsSelectedAll);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IsSelectedAll, value);
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => StockCode);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => StockCode, value);
        }

        /// <summary>
        /// 股票ProdCode.Mic显示，一般为主推代码内容同步
        /// </summary>
        public string StockCodeEx
        {
            // Built as ProdCode.Mic and sent as the stock identifier by AddData, which refuses to
            // add while it is empty.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => StockCodeEx);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => StockCodeEx, value);
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => StockName);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => StockName, value);
        }

        /// <summary>
        /// 行情代码（主推代码）
        /// </summary>
        public QuoteCode QuoteCode
        {
            // StockCodeSelected and StockCodeChanged read ProdCode and Mic from this value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => QuoteCode);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => QuoteCode, value);
        }






        /// <summary>
        /// 最大跌幅
        /// </summary>
        public double? TriPriceGap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap);
            // The setter passes SetLevel1Data to SetValue, which ties the three- and five-level
            // gaps to this field.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap, value, SetLevel1Data);
        }
        /// <summary>
        /// 溢价价格
        /// </summary>
        public int? OverflowPrice
        {
            // Kept in hundredths. AddData sends OverflowPrice × 0.01 with two decimals, so 5 is
            // sent as "0.05", and rebuilds multiply the server value by 100.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => OverflowPrice);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => OverflowPrice, value);
        }

        /// <summary>
        /// 单价
        /// </summary>
        public double? PrePrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice);
            // The setter passes PrePriceChanged to SetValue, linking the amount to the proportion
            // and the per-level amounts.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice, value, PrePriceChanged);
        }


        /// <summary>
        /// 监控状态
        /// </summary>
        public string MonitorState
        {
            // A state of "0" makes MonitorManage stop, "1" or "3" make it start, and "2" or any
            // other value makes it do nothing. The value comes from the server's trade_status, or
            // is set to "2" locally while work is pending or after a failed query.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => MonitorState);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => MonitorState, value);
        }

        /// <summary>
        /// 监控提示信息
        /// </summary>
        public string MonitorPrompt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => MonitorPrompt);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => MonitorPrompt, value);
        }
        /// <summary>
        /// 账户总资金
        /// </summary>
        public double? TotalCash
        {
            // Base for every percent-and-amount conversion and for scaling in import and export.
            // Null or a non-positive value blocks import and export.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TotalCash);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TotalCash, value);
        }
        /// <summary>
        /// 账户可用资金
        /// </summary>
        public double? EnableCash
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EnableCash);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EnableCash, value);
        }

        /// <summary>
        /// 固定输入价格
        /// </summary>
        public double FixPrice
        {
            // Used only when BuyBasic is none of 5, 10 or 1. AddData then sends it with two
            // decimals as the basis.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => FixPrice);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => FixPrice, value);
        }

        /// <summary>
        /// 买入基础
        /// 5 以10日均线
        /// 10 以15日均线
        /// 1 现价
        /// 默认为5
        /// </summary>
        public int BuyBasic
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BuyBasic);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BuyBasic, value);
        }

        /// <summary>
        /// 档位
        /// 1 档位1
        /// 3 档位3
        /// 5 档位5
        /// 默认为1
        /// </summary>
        public int LevelType
        {
            // AddData builds level arrays only for 1, 3 or 5. Any other value skips the
            // confirmation and sends empty arrays.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => LevelType);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => LevelType, value);
        }

        /// <summary>
        /// 根据档位来进行界面显示
        /// </summary>
        public string VisibilityStatus
        {
            // Holds the name of a Visibility value as text, either "Visible" or "Hidden".
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => VisibilityStatus);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => VisibilityStatus, value);
        }

        /// <summary>
        /// 参数设置框架的内容选择3档设置
        /// </summary>
        public bool IsFT3Checked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IsFT3Checked);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IsFT3Checked, value);
        }
        /// <summary>
        /// 参数设置框架的内容选择5档设置
        /// </summary>
        public bool IsFT5Checked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IsFT5Checked);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IsFT5Checked, value);
        }

        /// <summary>
        /// 账户总资金进行反算
        /// </summary>
        public double? TotalCashProportion
        {
            // The setter passes TotalCashProportionChanged to SetValue. That handler recomputes
            // PrePrice and the per-level amounts from TotalCash.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TotalCashProportion);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TotalCashProportion, value, TotalCashProportionChanged);
        }


        /// <summary>
        /// SetLevel1Data derives these values, but they are still ordinary settable properties.
        /// AddData sends whatever they hold when the user confirms.
        /// </summary>
        public double? TriPriceGap31
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap31);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap31, value);
        }
        public double? TriPriceGap32
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap32);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap32, value);
        }
        public double? TriPriceGap33
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap33);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap33, value);
        }

        public double? TriPriceGap51
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap51);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap51, value);
        }
        public double? TriPriceGap52
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap52);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap52, value);
        }
        public double? TriPriceGap53
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap53);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap53, value);
        }
        public double? TriPriceGap54
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap54);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap54, value);
        }
        public double? TriPriceGap55
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TriPriceGap55);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TriPriceGap55, value);
        }


        /// <summary>
        /// Every weight setter is wired to TotalCashProportionChanged. Changing a weight re-derives
        /// the amounts from the proportion and TotalCash, not from the current PrePrice.
        /// </summary>
        public int? PositionRatio31
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionRatio31);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionRatio31, value, TotalCashProportionChanged);
        }
        public int? PositionRatio32
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionRatio32);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionRatio32, value, TotalCashProportionChanged);
        }
        public int? PositionRatio33
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionRatio33);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionRatio33, value, TotalCashProportionChanged);
        }

        public int? PositionRatio51
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionRatio51);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionRatio51, value, TotalCashProportionChanged);
        }
        public int? PositionRatio52
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionRatio52);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionRatio52, value, TotalCashProportionChanged);
        }
        public int? PositionRatio53
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionRatio53);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionRatio53, value, TotalCashProportionChanged);
        }
        public int? PositionRatio54
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionRatio54);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionRatio54, value, TotalCashProportionChanged);
        }
        public int? PositionRatio55
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionRatio55);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionRatio55, value, TotalCashProportionChanged);
        }

        /// <summary>
        /// PrePriceChanged and TotalCashProportionChanged write these per-level amounts. AddData
        /// sends them as the PrePrices array.
        /// </summary>
        public double? PrePrice31
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice31);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice31, value);
        }
        public double? PrePrice32
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice32);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice32, value);
        }
        public double? PrePrice33
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice33);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice33, value);
        }

        public double? PrePrice51
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice51);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice51, value);
        }
        public double? PrePrice52
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice52);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice52, value);
        }
        public double? PrePrice53
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice53);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice53, value);
        }
        public double? PrePrice54
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice54);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice54, value);
        }
        public double? PrePrice55
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PrePrice55);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PrePrice55, value);
        }

        /// <summary>
        /// 买入比例-基础配置之一
        /// </summary>
        public int? OpenProportion
        {
            // Cast to int and sent as the module proportion when starting and during cleanup. It
            // is loaded from config and may later be replaced by the first record's
            // position_ratio.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => OpenProportion);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => OpenProportion, value);
        }

        /// <summary>
        /// 是否开启限制最大不同总数-基础配置之二
        /// </summary>
        public bool IsCheckedLimit
        {
            // Only decides whether LimitDifCount and MaxCount are sent on start. With it off, 0 is
            // sent for both.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IsCheckedLimit);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IsCheckedLimit, value);
        }
        /// <summary>
        /// 最大不同总数-基础配置之二
        /// </summary>
        public int LimitDifCount
        {
            // Persisted as an attribute of the IsCheckedLimit config item. A rebuild may replace
            // it with the first record's limit_dif_count.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => LimitDifCount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => LimitDifCount, value);
        }
        /// <summary>
        /// 最大持仓总数-基础配置之三
        /// </summary>
        public int MaxCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => MaxCount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => MaxCount, value);
        }

        /// <summary>
        /// 股票代码选择变更
        /// </summary>
        public DelegateCommand StockCodeSelectedCommand => new DelegateCommand(StockCodeSelected);


        /// <summary>
        /// 股票代码选择改变
        /// </summary>
        public DelegateCommand StockCodeChangedCommand => new DelegateCommand(StockCodeChanged);

        /// <summary>
        /// 设置命令
        /// </summary>
        public ICommand MonitorCommand => new DelegateCommand(MonitorManage);

        /// <summary>
        /// 增加命令
        /// </summary>
        public ICommand AddCommand => new DelegateCommand(AddData);

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand => new DelegateCommand(DeleteData);

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand => new DelegateCommand(RefreshData);

        /// <summary>
        /// 档位选择
        /// </summary>
        public ICommand ShareCommand => new DelegateCommand<string>(ShareSelect);
        /// <summary>
        /// 返回
        /// </summary>
        public ICommand BackCommand => new DelegateCommand(BackSelect);

        /// <summary>
        /// 是否全选改变
        /// </summary>
        public ICommand IsCheckedCommand => new DelegateCommand<bool>(IsCheckedChanged);

        /// <summary>
        /// 选择全部命令
        /// </summary>
        public ICommand IsAllCheckedCommand => new DelegateCommand<bool>(IsAllCheckedChanged);

        /// <summary>
        /// 导入配置
        /// </summary>
        public ICommand ImportDataCommand => new DelegateCommand(ImportData);

        /// <summary>
        /// 导出配置
        /// </summary>
        public ICommand ExportDataCommand => new DelegateCommand(ExportData);



        /// <summary>
        /// 股票代码选择
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StockCodeSelected()
        {
            // Builds the ProdCode.Mic identifier and looks up the name from a quote snapshot. If
            // no snapshot comes back, the previous StockName stays.
            if (QuoteCode != null)
            {
                StockCodeEx = QuoteCode.ProdCode + "." + QuoteCode.Mic;
                var aRet = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.Mic);
                if (aRet != null)
                {
                    StockName = aRet.Name;
                }
            }
            else
            {
                StockCodeEx = "";
                StockName = "";
            }
        }

        /// <summary>
        /// 股票代码改变
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StockCodeChanged()
        {
            // The selection is kept only while the typed code equals the selected quote's
            // ProdCode. Any mismatch clears the identifier and the name, and AddData then refuses
            // to add.
            if (QuoteCode != null && QuoteCode.ProdCode == StockCode)
            {
                StockCodeEx = QuoteCode.ProdCode + "." + QuoteCode.Mic;
                var aRet = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.Mic);
                if (aRet != null)
                {
                    StockName = aRet.Name;
                }
            }
            else
            {
                StockCodeEx = "";
                StockName = "";
            }
        }
        

        /// <summary>
        /// 监控管理
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonitorManage()
        {
            // Dispatches on the state last reported. While start or stop work is pending, the
            // state is "2", so repeated clicks fall through.
            if (MonitorState == "0")
            {
                MonitorCommand_Stop();
            }
            else if (MonitorState == "1" || MonitorState == "3")
            {
                MonitorCommand_Add();
            }
        }

        /// <summary>
        /// 增加
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddData()
        {
            //设置默认
            if (OverflowPrice == null)
            {
                // A missing premium is sent as 0, so OverflowPrice.Value has a value in the
                // request below.
                OverflowPrice = 0;
            }




            if (StockCodeEx == null || StockCodeEx == "")
            {
                MessageBox.Error("请选择有效票！", "错误");
                return;
            }

            //价格配置
            string BuyBasicStr;
            // BuyBasicStr is what the server receives, while BuyBasicStr2 only appears in the
            // confirmation text. With basis 10, for example, the server gets "15日均线" and the
            // dialog shows "现价".
            string BuyBasicStr2;
            if (BuyBasic == 5)
            {
                BuyBasicStr = "10日均线";
                BuyBasicStr2 = "现价";
            }
            else if (BuyBasic == 10)
            {
                BuyBasicStr = "15日均线";
                BuyBasicStr2 = "现价";
            }
            else if (BuyBasic == 1)
            {
                BuyBasicStr = "现价";
                BuyBasicStr2 = "";
            }
            else
            {
                BuyBasicStr = FixPrice.ToString("0.00");
                BuyBasicStr2 = FixPrice.ToString("0.00");
            }







            // 档位档位信息额度拼接
            string[] CashRatios = { };
            string[] PrePrices = { };
            // Only level 1 validates its inputs: the gap must be set and the amount must be
            // positive. Levels 3 and 5 go straight to confirmation with the derived values. A null
            // value shows as empty in the dialog and is sent as a null array element.
            if (LevelType == 1)
            {
                if (TriPriceGap == null)
                {
                    MessageBox.Error("填入的数据有空值，请检查！", "错误");
                    return;
                }

                if (PrePrice == null)
                {
                    MessageBox.Error("所投价格不能为空！", "错误");
                    return;
                }

                if (PrePrice <= 0)
                {
                    MessageBox.Error("所投价格不能小于等于0！", "错误");
                    return;
                }

                var yRet = MessageBox.Confirm("请确认投入数据" +
                    "\n交易代码:" + StockCode +
                    "\n交易名称:" + StockName +
                    "\n竞买基础:" + BuyBasicStr2 +
                    "\n溢价金额:" + OverflowPrice +
                    "\n最大跌幅:" + TriPriceGap +
                    "\n价格:" + PrePrice.Value.ToString("0.00"),
                    "询问");

                if (MessageBoxResult.Yes == yRet)
                {
                    // One gap and one amount, each formatted with two decimals.
                    CashRatios = new string[] { TriPriceGap?.ToString("0.00") };
                    PrePrices = new string[] { PrePrice?.ToString("0.00") };
                }
                else
                {
                    return;
                }
            }
            else if (LevelType == 3)
            {
                // The dialog lists each level's gap next to its amount, in the same order as the
                // arrays sent below.
                var yRet = MessageBox.Confirm("请确认投入数据" +
                    "\n交易代码:" + StockCode +
                    "\n交易名称:" + StockName +
                    "\n竞买基础:" + BuyBasicStr2 +
                    "\n溢价金额:" + OverflowPrice +
                    "\n最大跌幅:" + TriPriceGap31?.ToString("0.00") + "\t低价:" + PrePrice31?.ToString("0.00") +
                    "\n最大跌幅:" + TriPriceGap32?.ToString("0.00") + "\t低价:" + PrePrice32?.ToString("0.00") +
                    "\n最大跌幅:" + TriPriceGap33?.ToString("0.00") + "\t低价:" + PrePrice33?.ToString("0.00"),
                    "询问");

                if (MessageBoxResult.Yes == yRet)
                {
                    CashRatios = new string[] { TriPriceGap31?.ToString("0.00"), TriPriceGap32?.ToString("0.00"), TriPriceGap33?.ToString("0.00") };
                    PrePrices = new string[] { PrePrice31?.ToString("0.00"), PrePrice32?.ToString("0.00"), PrePrice33?.ToString("0.00") };
                }
                else
                {
                    return;
                }
            }
            else if (LevelType == 5)
            {
                var yRet = MessageBox.Confirm("请确认投入数据" +
                    "\n交易代码:" + StockCode +
                    "\n交易名称:" + StockName +
                    "\n竞买基础:" + BuyBasicStr2 +
                    "\n溢价金额:" + OverflowPrice +
                    "\n最大跌幅:" + TriPriceGap51?.ToString("0.00") + "\t低价:" + PrePrice51?.ToString("0.00") +
                    "\n最大跌幅:" + TriPriceGap52?.ToString("0.00") + "\t低价:" + PrePrice52?.ToString("0.00") +
                    "\n最大跌幅:" + TriPriceGap53?.ToString("0.00") + "\t低价:" + PrePrice53?.ToString("0.00") +
                    "\n最大跌幅:" + TriPriceGap54?.ToString("0.00") + "\t低价:" + PrePrice54?.ToString("0.00") +
                    "\n最大跌幅:" + TriPriceGap55?.ToString("0.00") + "\t低价:" + PrePrice55?.ToString("0.00"),
                    "询问");

                if (MessageBoxResult.Yes == yRet)
                {
                    CashRatios = new string[] { TriPriceGap51?.ToString("0.00"), TriPriceGap52?.ToString("0.00"), TriPriceGap53?.ToString("0.00"), TriPriceGap54?.ToString("0.00"), TriPriceGap55?.ToString("0.00") };
                    PrePrices = new string[] { PrePrice51?.ToString("0.00"), PrePrice52?.ToString("0.00"), PrePrice53?.ToString("0.00"), PrePrice54?.ToString("0.00"), PrePrice55?.ToString("0.00") };
                }
                else
                {
                    return;
                }
            }






            //请求
            var aRet = QuantizationStatic.GetApi().MATemplateParamsAdd("24", LevelType, BuyBasicStr, StockCodeEx, StockName, CashRatios, PrePrices, (OverflowPrice.Value * 0.01).ToString("0.00"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // Each call sends the current time as its own timestamp along with the premium divided
            // by 100. On success the list is rebuilt inline on the calling thread rather than
            // through the timer.
            if (aRet.ErrorNo == 0)
            {
                RefreshMonitorData();
                return;
            }
            MessageBox.Error("增加 失败：" + aRet.ErrorInfo, "错误");
        }

        /// <summary>
        /// 删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteData()
        {
            // The IsIdle guard is taken before asking the user. Every exit releases it, and it is
            // released before RefreshMonitorData, which takes the guard itself.
            bool bHaveChecked = false;
            if (!IsIdle) return;
            IsIdle = false;

            foreach (var aqc in QuareLioMonitorBuyDataInfos)
            {
                if (aqc.IsChecked)
                {
                    bHaveChecked = true;
                    break;
                }
            }

            if (bHaveChecked)
            {
                // Only an explicit No cancels. Any other dialog result goes on to delete.
                var xRet = MessageBox.Confirm("需要删除已勾选项吗？", "询问");
                if (xRet == MessageBoxResult.No)
                {
                    IsIdle = true;
                    return;
                }

                foreach (var aqc in QuareLioMonitorBuyDataInfos)
                {
                    if (aqc.IsChecked)
                    {
                        // Single-level rows are deleted by their own Id. Multi-level rows have an
                        // empty Id and are removed detail by detail.
                        if (aqc.LevelTypeInt == "1")
                        {
                            QuantizationStatic.GetApi().MATemplateParamsDelete("24", aqc.Id);
                        }

                        foreach (var im in aqc.Details)
                        {
                            QuantizationStatic.GetApi().MATemplateParamsDelete("24", im.DetailId);
                        }
                    }
                }
                IsIdle = true;

                RefreshMonitorData();
            }
            else
            {
                IsIdle = true;
                MessageBox.Info("您好，您未选择任何可删除项！", "提示");
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshData()
        {
            // Pulls the next tick forward to 100 ms instead of refreshing on this thread.
            // Afterwards the tick re-arms itself for 30 seconds.
            StartTimer(100);
        }

        /// <summary>
        /// 档位选择 单选按钮
        /// </summary>
        /// <param name="a"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShareSelect(string a)
        {
            // Any argument other than "3" or "5" changes nothing. Showing the panel does not
            // change LevelType.
            if (a == "3")
            {
                VisibilityStatus = System.Windows.Visibility.Visible.ToString();
                IsFT3Checked = true;
                IsFT5Checked = false;
            }
            if (a == "5")
            {
                VisibilityStatus = System.Windows.Visibility.Visible.ToString();
                IsFT3Checked = false;
                IsFT5Checked = true;
            }
        }

        /// <summary>
        /// 选择页面数据录入的返回
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BackSelect()
        {
            VisibilityStatus = System.Windows.Visibility.Hidden.ToString();
            IsFT3Checked = false;
            IsFT5Checked = false;
        }



        /// <summary>
        /// 选择框状态发生改变
        /// </summary>
        /// <param name="a"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IsCheckedChanged(bool a)
        {
            // Keeps select-all in step with single-row toggles. Unchecking a row clears it, and
            // checking a row sets it only if every row is now checked.
            if (!a && IsSelectedAll != a)
            {
                IsSelectedAll = a;
            }

            if (a && IsSelectedAll != a)
            {
                foreach (var aqc in QuareLioMonitorBuyDataInfos)
                {
                    if (aqc.IsChecked != a)
                    {
                        return;
                    }
                }
                IsSelectedAll = a;
            }
        }

        /// <summary>
        /// 选择全部命令
        /// </summary>
        /// <param name="a"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IsAllCheckedChanged(bool a)
        {
            // Sets every row to the given state. IsSelectedAll itself is not changed here.
            foreach (var aqc in QuareLioMonitorBuyDataInfos)
            {
                aqc.IsChecked = a;
            }
        }


        /// <summary>
        /// 导入配置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportData()
        {
            try
            {
                // Amounts in the file are fractions of the account total, so import needs a
                // positive TotalCash.
                if (TotalCash == null || TotalCash <= 0)
                {
                    MessageBox.Error("当前可用额度不可用，请检查账户是否连接正常！", "错误");
                    return;
                }

                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Title = "请选择文件";
                openFileDialog.Filter = "文件(*.txt)|*.txt|所有文件格式（*.*）|*.*";

                if (openFileDialog.ShowDialog() == true)
                {
                    // Each line is comma-separated text in GB2312: level, basis, stock identifier,
                    // name, premium in hundredths, then gap and fraction pairs. Level 1 has one
                    // pair in 7 fields. Levels 3 and 5 have three or five pairs plus an empty
                    // field after the trailing comma, giving 12 or 16 fields. ExportData writes
                    // this same layout.
                    StreamReader sr = new StreamReader(new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read), Encoding.GetEncoding("GB2312"));
                    string line = "";
                    string[] temp = null;
                    string[] ids = { };
                    string[] prices = { };

                    DateTime dTime = DateTime.Now;
                    while ((line = sr.ReadLine()) != null)
                    {
                        temp = line.Split(',');
                        if (temp != null)
                        {
                            // Each line's timestamp is one second after the previous line's, so no
                            // two imported entries share a creation time.
                            dTime = dTime.AddSeconds(1);
                            // Fractions are scaled to amounts, so 0.05 with a TotalCash of 100000
                            // becomes "5000.00". The ids array holds the gap fields, and prices
                            // holds the scaled amounts.
                            if (temp[0] == "1" && temp.Length == 7)
                            {
                                ids = new string[] { temp[5] };
                                temp[6] = (double.Parse(temp[6]) * TotalCash)?.ToString("0.00");
                                prices = new string[] { temp[6] };
                            }
                            else if (temp[0] == "3" && temp.Length == 12)
                            {
                                ids = new string[] { temp[5], temp[7], temp[9] };
                                temp[6] = (double.Parse(temp[6]) * TotalCash)?.ToString("0.00");
                                temp[8] = (double.Parse(temp[8]) * TotalCash)?.ToString("0.00");
                                temp[10] = (double.Parse(temp[10]) * TotalCash)?.ToString("0.00");
                                prices = new string[] { temp[6], temp[8], temp[10] };
                            }
                            else if (temp[0] == "5" && temp.Length == 16)
                            {
                                ids = new string[] { temp[5], temp[7], temp[9], temp[11], temp[13] };
                                temp[6] = (double.Parse(temp[6]) * TotalCash)?.ToString("0.00");
                                temp[8] = (double.Parse(temp[8]) * TotalCash)?.ToString("0.00");
                                temp[10] = (double.Parse(temp[10]) * TotalCash)?.ToString("0.00");
                                temp[12] = (double.Parse(temp[12]) * TotalCash)?.ToString("0.00");
                                temp[14] = (double.Parse(temp[14]) * TotalCash)?.ToString("0.00");
                                prices = new string[] { temp[6], temp[8], temp[10], temp[12], temp[14] };
                            }

                            // The premium field is multiplied by 0.01, as in AddData. A parse
                            // failure ends the loop and shows its message through the catch, and
                            // lines already sent stay added.
                            var aRet = QuantizationStatic.GetApi().MATemplateParamsAdd("24", int.Parse(temp[0]), temp[1], temp[2], temp[3], ids, prices, (double.Parse(temp[4]) * 0.01).ToString("0.00"), dTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                    }
                    sr.Close();
                    // The list is rebuilt once, after every line has been sent.
                    RefreshMonitorData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
            }
        }

        /// <summary>
        /// 导出配置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportData()
        {
            try
            {
                if (TotalCash == null || TotalCash <= 0)
                {
                    MessageBox.Error("当前可用额度不可用，请检查账户是否连接正常！", "错误");
                    return;
                }

                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = "保存为...";
                saveFileDialog.Filter = "文件(*.txt)|*.txt|所有文件格式（*.*）|*.*";
                // The default file name is the current timestamp followed by "_CFG_0".
                saveFileDialog.FileName = string.Format("{0}_CFG_{1}", DateTime.Now.ToString("yyyyMMddHHmmss"), "0");
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() == true)
                {
                    // Amounts are written as fractions of the current TotalCash, so an import on
                    // an account of a different size scales them to that account.
                    StreamWriter writer = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create), Encoding.GetEncoding("GB2312"));
                    string line = "";
                    foreach (QuareLioMonitorBuyDataModel aqc in QuareLioMonitorBuyDataInfos)
                    {
                        if (aqc.LevelTypeInt == "1")
                        {
                            // A row with a balance of 5000 and a TotalCash of 100000 writes 0.05
                            // as its last field.
                            line = aqc.LevelTypeInt + "," + aqc.BuyBasic + "," + aqc.StockCode + "," + aqc.StockName + "," + aqc.OverflowPrice + "," + aqc.TriPriceGap + "," + (aqc.OrderBalance / TotalCash);
                            writer.WriteLine(line);
                        }
                        else
                        {
                            string temp = "";
                            foreach (var im in aqc.Details)
                            {
                                // Each detail adds "gap,fraction,", so the line ends with a comma.
                                // Three or five details give the 12 or 16 fields that import
                                // expects.
                                temp += im.DetailTriPriceGap + "," + (im.DetailOrderBalance / TotalCash) + ",";
                            }

                            line = aqc.LevelTypeInt + "," + aqc.BuyBasic + "," + aqc.StockCode + "," + aqc.StockName + "," + aqc.OverflowPrice + "," + temp;
                            writer.WriteLine(line);
                        }
                    }
                    writer.Close();

                    MessageBox.Info("已成功导出！", "提示");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
            }
        }






        /// <summary>
        /// 获取监控状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetApiGetMonitorState()
        {
            // Reads the trade status for module "24" and derives the prompt and editability from
            // it. A failed query makes the page non-editable, sets state "2" and shows the error
            // text.
            var aRet = QuantizationStatic.GetApi().TradeTemplateStatusQuery("24");
            if (aRet.ErrorNo == 0 && aRet.Result != null)
            {
                MonitorState = aRet.Result.trade_status;
                if (MonitorState == "0")
                {
                    //保存策略ID，后续停止监控时使用
                    strTradeID = aRet.Result.trade_id;

                    IsCanModify = false;
                    MonitorPrompt = "正在进行停止监控中，请等待完成！";
                }
                else
                {
                    // Any state other than "0" makes the page editable. If a trade id is still
                    // held, the module ids are reset to "0,", statuses are polled, and rows still
                    // showing the running text are relabelled. The id is dropped only on a pass
                    // where no row showed that text, so cleanup repeats on later ticks.
                    MonitorPrompt = "";
                    IsCanModify = true;

                    //策略停止后清除监控配置，直到所有单据的监控状态都已更新
                    if (strTradeID != null)
                    {
                        // The stored LimitDifCount and MaxCount are used directly here, not zeroed
                        // by IsCheckedLimit as they are when starting.
                        QuantizationStatic.GetApi().MATemplateModuleAdd("24", (int)OpenProportion, LimitDifCount, MaxCount, "0,");
                        GetApiTemplateParamsQuery();

                        bool bAllStopped = true;
                        foreach (var aqc in QuareLioMonitorBuyDataInfos)
                        {
                            if (aqc.ObStatus == "监控中")
                            {
                                bAllStopped = false;
                                aqc.ObStatus = "已停止";
                            }
                        }

                        if (bAllStopped)
                        {
                            strTradeID = null;
                        }
                    }
                }
            }
            else
            {
                IsCanModify = false;
                MonitorState = "2";
                MonitorPrompt = "监控查询报错：" + aRet.ErrorInfo;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleTradeFundMessage(QuantizationTradeFundMessage o)
        {
            // TotalCash has a plain setter, so a new total does not recompute PrePrice, the
            // proportion or the level amounts until the user edits one of them.
            TotalCash = o.TotalValue;
            EnableCash = o.Cash;
        }
    }
}
