using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Threading.Tasks;

using System.Windows.Threading;

using DevExpress.Xpf.Charts;

using DevExpress.Xpf.Grid;

using QUABERIX.Common.Models;

using Newtonsoft.Json;

using Bribebex.PTrade.Core;

using Bribebex.Core;

using Bribebex.PBOXFAST.Infrastructure;

using Bribebex.TradeApi;

using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        private void InitData()
        {
            // The keys "0" and "1" are compared by value in Order, so they must stay in step with
            // the checks there.
            TradeNoInfos = new ObservableCollection<ETFTradeNoInfo>
            {
                new ETFTradeNoInfo
                {
                    TradeNoKey = "0",
                    TradeNoValue = "申购优化"
                },
                new ETFTradeNoInfo
                {
                    TradeNoKey = "1",
                    TradeNoValue = "赎回优化"
                }
            };
        }

        private void RefreshOrderBook(List<QuoteSnapshot> item)
        {
            // The list is copied, so later adds or removes on the caller's list do not change the
            // stored snapshots. The QuoteSnapshot objects themselves are still shared.
            FastQuotes = new List<QuoteSnapshot>(item);
        }
        private void RefreshTransList(List<QuoteSnapshot> item)
        {
            FastQuotes = new List<QuoteSnapshot>(item);
        }

        private void ReCalculationEstimateBalance()
        {
            // This is the sum of the per-component estimates. An empty ComponentInfos gives 0.
            var estimateBalance = 0.0;

            foreach (var item in ComponentInfos)
            {
                estimateBalance += GetEstimateBalance(item);
            }

            EstimateBalance = estimateBalance;
        }

#pragma warning disable 1998
        public async void Init()
#pragma warning restore 1998
        {
            fWYubs6vGK();
            PluginCloseService.RegisterCloseService(this);
            // Timer handlers are attached only after this await completes, and each timer ticks
            // once per second.
            await WMvT0TfoYx();
            hVDTU0fBqj();

            dispatcherTimer.Tick += RefreshByTimer;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1);

            autoTradeTimer.Tick += autoWithdrawingTimer_Tick;
            autoTradeTimer.Interval = new TimeSpan(0, 0, 0, 1);

            rMc9Nn6fjc.Tick += etfTradeNoTimer_Tick;
            rMc9Nn6fjc.Interval = new TimeSpan(0, 0, 0, 1);
        }

        public async Task Order()
        {
            // The checks run in a fixed order and each one returns early. Price and amount limits
            // are checked only when their flags are set. Confirmation comes last, so the user is
            // asked only after every other check has passed.
            if (!CheckInput())
            {
                return;
            }
            if (NeedLimitPrice &&
                !CheckPriceLimit())
            {
                return;
            }
            if (NeedLimitAmount &&
                !CheckAmountLimit())
            {
                return;
            }
            if (NeedConfirmEntrust &&
                !ConfirmEntrust())
            {
                return;
            }
            // Keys "0" and "1" are the two built-in choices set up in InitData. Any other key must
            // parse as an int matching a TradeNo in ProcessInfos, and a status of "0" there blocks
            // a new submission.
            if (TradeNoInfo.TradeNoKey != "0" &&
                TradeNoInfo.TradeNoKey != "1" &&
                ProcessInfos.FirstOrDefault(a => a.TradeNo == int.Parse(TradeNoInfo.TradeNoKey)).Status ==
                "0")
            {
                MessageBox.Info("该算法正在运行中!","ETF申赎");
                return;
            }
            if (ETFCodeInfos == null ||
                ETFCodeInfos.Count() == 0)
            {
                MessageBox.Error("没有可申赎的基金请检查网络连接！","");
                return;
            }
            // A single entry with a null StockCode stops the order and asks the user to retry.
            if (ETFCodeInfos.Any(a => a.StockCode == null))
            {
                MessageBox.Error("请求基金信息失败，请重试！", "");
            }
            else if (ETFCodeInfos.Any(a => a.StockCode != null))
            {
                O1VxcOxYi8();
            }
            else if (ComponentInfos.Any(a => a.ComponentCode != null))
            {
                arDx1dEWOS();
            }
            else
            {
                MessageBox.Error("没有要申购的股票，请选择基金再点击申购！", "");
            }
            await Task.Delay(1);
        }

        private void ExecuteUpdate()
        {
            y1jxnF3SyP();
        }

        /// <summary>
        /// Data fields are copied one by one. The three visibility flags are not copied; they are
        /// recomputed from the source row.
        /// </summary>
        private ETFComponentInfo CloneComponentInfo(ETFComponentInfo a) => new ETFComponentInfo
        {
            IsChecked = a.IsChecked,
            ComponentMarket = a.ComponentMarket,
            EntrustAmount = a.EntrustAmount,
            CalculateEntrustAmount = a.CalculateEntrustAmount,
            DealAmount = a.DealAmount,
            WaitAmount = a.WaitAmount,
            ComponentPrice = a.ComponentPrice,
            ComponentAmount = a.ComponentAmount,
            ChangePct = a.ChangePct,
            Schedule = a.Schedule,
            ComponentName = a.ComponentName,
            IsReplace = a.IsReplace,
            IsPosition = a.IsPosition,
            ReplaceRatio = a.ReplaceRatio,
            EnableAmount = a.EnableAmount,
            HoldAmount = a.HoldAmount,
            ComponentCode = a.ComponentCode,
            ComponentUnit = a.ComponentUnit,
            PreClose = a.PreClose,
            Status = a.Status,
            ComponentTradeStatus = a.ComponentTradeStatus,
            ReplaceFlag = a.ReplaceFlag,
            MarketValue = a.MarketValue,
            ReplaceBalance = a.ReplaceBalance,
            LastRequestId = a.LastRequestId,
            IsScheduleVisibility = IsComponentEditable(a, "Schedule"),
            IsReplaceVisibility = IsComponentEditable(a, "IsReplace"),
            IsPositionVisibility = IsComponentEditable(a, "IsPosition")
        };
    }
}
