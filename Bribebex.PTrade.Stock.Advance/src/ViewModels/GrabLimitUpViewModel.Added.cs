using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using dYbRdGlvEJfuD2uOgG;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Members of the grab limit-up screen that its pieces call and no piece holds: the start and
    /// the daily re-initialisation, the quote feed's hook-up, the per-quote and timed checks over
    /// the monitors (the auto order of .AutoEntrust.cs's OfferFirstCB, the auto cancel of .SnapshotProcess.cs's DetectAutoForbid),
    /// and the small helpers the commands call.
    /// </summary>
    public partial class GrabLimitUpViewModel
    {
        /// <summary>
        /// Name of the screen's saved lists: fund account, init date and list tag (an own name).
        /// </summary>
        private const string UserToolFileNameFormat = "GrabLimitUp_{0}_{1}_{2}";

        /// <summary>
        /// Section of the parameters, the one InitParameter reads them from.
        /// </summary>
        private static readonly string FIELD_INI_SECTION_PARAM = TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856);

        /// <summary>
        /// Last code published to the group by a row click.
        /// </summary>
        private string m_sPublishCode;

        /// <summary>
        /// Whether the margin-trading tip has been shown once.
        /// </summary>
        private bool _creditTipShown;

        private char OpEntrustWay => TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);

        private string OpStation => GetOpStation(SecuUser);

        /// <summary>
        /// The cash and margin query areas.
        /// </summary>
        private void InitializePanels()
        {
            InitTradeArea();
            InitMarginTradeArea();
        }

        /// <summary>
        /// The quote feed goes through the queue to the consumer; the timers are made; the market's
        /// codes are read before the saved lists, whose codes are looked up among them.
        /// </summary>
        protected override async Task InitData()
        {
            QuaberixContext.QuoteAdapter.OnPublished += QuoteHelper_OnDataUpdated;
            Init();
            ProcessLastestQuotes();
            QueryAllMarketProducts();
            _isInitialized = true;
            await Task.Run(() => InitParaCoreAsync());
        }

        private void InitParaCoreAsync()
        {
            try
            {
                LoadForbidCodeInfo();
                LoadCustomMonitorInfo();
                LoadMonitorInfo();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
            finally
            {
                IsReady = true;
                TipInfo = string.Empty;
            }
        }

        /// <summary>
        /// Before the day's data is re-initialised the lists are saved under the ending day.
        /// </summary>
        private void OnPreInit(PreInitMessage message)
        {
            IsReady = false;
            Stop();
            SaveData();
        }

        /// <summary>
        /// After re-initialisation the monitors start empty and the new day's lists are read.
        /// </summary>
        private void OnPostInit(PostInitMessage message)
        {
            ResetMonitorData();
            InitPara();
        }

        private async void OnUseCreditCheckedChanged()
        {
            await ApplyUseCreditAsync();
        }

        private void UnsubscribeQuote()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteHelper_OnDataUpdated;
            CancelSubscribeQuote();
            _snapshotQueue.CompleteAdding();
        }

        /// <summary>
        /// The whole market's quotes and the monitor and withdraw timers.
        /// </summary>
        private void BindingGrabLimitUp()
        {
            SubscribeQuote();
            StartQuoteMonitoring();
            StartDeleteMonitoring();
        }

        /// <summary>
        /// The started custom monitors' quotes and their detection and withdraw timers.
        /// </summary>
        private void RefreshTipInfo()
        {
            SubscribeBatchCustomMonitorInfo();
            StartMonitoring();
            StartDeleteMonitoring();
        }

        /// <summary>
        /// The codes of an imported file go through the batch monitoring.
        /// </summary>
        private void ImportCustomMonitorInfoList(string fileName)
        {
            try
            {
                HandleBatchCustom(File.ReadAllText(fileName, Encoding.Default));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
            finally
            {
                IsReady = true;
                TipInfo = string.Empty;
            }
        }

        /// <summary>
        /// The auto-order check of a quote's monitor: the custom one first, then the market scan's.
        /// </summary>
        private void MonitorCustomQuote(QuoteSnapshot snapshot)
        {
            if (_customMonitorInfoDict.TryGetValue(snapshot.ProdCode, out var customMonitorInfo) && customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring)
            {
                OfferFirstCB(customMonitorInfo, snapshot);
                return;
            }
            if (IsMonitoring && _monitorInfoDict.TryGetValue(snapshot.ProdCode, out var monitorInfo) && monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring)
            {
                OfferFirstCB(monitorInfo, snapshot);
            }
        }

        private void DetectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            GrabLimitUpMonitorInfo[] infos;
            lock (_monitorLock)
            {
                infos = MonitorInfos.ToArray();
            }
            foreach (var info in infos.Where(i => i.Snapshot != null && i.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring))
            {
                MonitorCustomQuote(info.Snapshot);
            }
        }

        private void CustomDetectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            GrabLimitUpMonitorInfo[] infos;
            lock (_customLock)
            {
                infos = CustomMonitorInfos.ToArray();
            }
            foreach (var info in infos.Where(i => i.Snapshot != null && i.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring))
            {
                MonitorCustomQuote(info.Snapshot);
            }
        }

        /// <summary>
        /// The triggered monitors' wait and closure check, on their last quote.
        /// </summary>
        private void AutoForbidTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var infos = _customMonitorInfoDict.Values.Concat(_monitorInfoDict.Values)
                .Where(i => i.Snapshot != null && i.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
                .ToArray();
            foreach (var info in infos)
            {
                DetectAutoForbid(info.Snapshot);
            }
        }

        private void NotifyForbidCodeInfosChanged()
        {
            OnPropertyChanged(nameof(ForbidCodeInfos));
        }

        private void ShowingBuying(GrabLimitUpMonitorInfo info)
        {
            LogInfo(string.Format("{0}|{1}|{2}|{3}|{4}", info.StockCode, info.ExchangeType, info.EntrustPrice, info.EntrustAmount, info.SplitType));
        }

        /// <summary>
        /// The margin account, logged in on demand as the other tools ask for it.
        /// </summary>
        private bool CheckCreditAccount()
        {
            UserType userType = LoginHelper.CheckUser(UserType.Credit);
            if (userType != UserType.None)
            {
                NeedUserMessage message = new NeedUserMessage();
                message.UserType = userType;
                EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                return message.IsSuccess;
            }
            return true;
        }
    }

    /// <summary>
    /// Row filters of the grab limit-up screen's query tabs: each tab keeps its own kind of row.
    /// </summary>
    internal static class BoolExtension
    {
        internal static bool IsEntrustView(object item)
        {
            return item is EntrustQryResponse;
        }

        internal static bool IsExecuteView(object item)
        {
            return item is DealQryResponse;
        }

        internal static bool IsCapitalView(object item)
        {
            return item is PositionQryResponse;
        }
    }

    /// <summary>
    /// The time and date formats the grab limit-up screen writes its trigger times and compares the
    /// user's init date in (.7 writes the trigger time as "HHmmss").
    /// </summary>
    internal static class HSConst
    {
        internal const string Format_HHMMSS = "HHmmss";
        internal const string Format_YYYYMMDD = "yyyyMMdd";
    }
}
