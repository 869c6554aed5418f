using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using System.Windows.Threading;
using System.Windows;
using DevExpress.Xpf.Core;
using CsvHelper;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        /// <summary>
        /// Runs the startup load in a fixed order: the ETF list must exist before plans are built,
        /// because LoadProcessInfo walks etfCodeInfoDict. Today's orders must be queried first too,
        /// because plan status depends on them.
        /// </summary>
        public async Task LoadingData()
        {
            TipContent = "准备加载中...";
            await LoadETFCommandsInfo();
            await LoadEntrustInfo();
            LoadProcessInfo();
            ProcessStatus = "撤单";
            FreshProcessInfo();
            await LoadPositionInfo();
            OnlyShowCanCancel = true;
            TipContent = string.Empty;
        }

        /// <summary>
        /// Queries holdings only when none are cached, so a non-empty cached list is never
        /// refreshed here.
        /// </summary>
        public async Task LoadPositionInfo()
        {
            if (SecuUser.TradeData.PositionInfos == null || SecuUser.TradeData.PositionInfos.Count() == 0)
            {
                await SecuUser.TradeData.QueryPositionInfo();
            }
        }
        public async Task LoadEntrustInfo()
        {
            await SecuUser.TradeData.QueryEntrustInfo();
        }
        public async Task LoadETFCommandsInfo()
        {
            // Rebuilt on every call, so codes dropped by the server no longer appear after a
            // reload.
            etfCodeInfoDict = new Dictionary<string, ETFCodeQryResponse>();
            var reply = await GetETFCodeInfos();
            if (!reply.HasError)
            {
                if (reply.Result.Count > 0)
                {
                    foreach (var item in reply.Result)
                    {
                        // Trim is called before the emptiness check, so a null StockCode, FundCode
                        // or ExchangeType throws rather than being skipped.
                        if (!string.IsNullOrEmpty(item.StockCode.Trim()) && !string.IsNullOrEmpty(item.FundCode.Trim()) && !string.IsNullOrEmpty(item.ExchangeType.Trim()))
                        {
                            // Keyed by FundCode; when codes repeat, the first reply row is kept
                            // and later ones are ignored.
                            if (!etfCodeInfoDict.ContainsKey(item.FundCode))
                            {
                                etfCodeInfoDict.Add(item.FundCode, item);
                            }
                        }
                    }
                    ETFCodeInfos = new ObservableCollection<ETFCodeQryResponse>(etfCodeInfoDict.Values);
                    if (etfCodeInfoDict.Count > 0)
                    {
                        // Selects the first kept fund, in insertion order, so the panel opens with
                        // one ETF chosen.
                        this.ETFCode = etfCodeInfoDict.First().Key;
                        this.ETFCodeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 生成计划
        /// </summary>
        private void LoadProcessInfo()
        {
            var baseProcessInfos = new List<ETFProcessInfo>();
            var processInfos = new List<ETFProcessInfo>();

            //先加载昨天及之前未执行完的数据
            var allTrendInfos = ETFTrendHelper.LoadETFTrend();
            allTrendInfos.ForEach(e =>
            {
                baseProcessInfos.Add(e.ETFProcessInfo);
            });

            //加载流程
            foreach (var etf in etfCodeInfoDict)
            {
                // Only ETFs flagged Touse get a plan.
                if (!etf.Value.Touse) continue;
                bool HasEntrustInfo = SecuUser.TradeData.EntrustInfos != null && SecuUser.TradeData.EntrustInfos.Any(e => e.StockCode == etf.Key && e.EntrustProp == "分");
                bool HasPositionInfo = SecuUser.TradeData.PositionInfos != null && SecuUser.TradeData.PositionInfos.Any(p => p.StockCode == etf.Key && p.StockBalance > 0);

                // A new trade number is drawn for every usable ETF, even if the plan is then
                // skipped or already carried over.
                var processInfo = CreateETFKeyValue(etf.Value, TradeUtil.GetUniqueTradeNo());
                // A new plan is made only when no carried-over plan has the same ETF and trade
                // type, so unfinished plans are not duplicated.
                if (!baseProcessInfos.Any(e => e.ETFCode == etf.Key && e.TradeType == processInfo.TradeType))
                {
                    if (HasEntrustInfo)
                    {
                        //存在以前的委托
                        //委托数为0
                        //成功数为0
                        processInfo.EntrustCount = 0;
                        processInfo.CompleteCount = 0;

                        // An existing "分" order for this ETF puts the plan straight into cancel
                        // state, with counts reset to zero.
                        processInfo.Status = "撤单";
                    }
                    else if (processInfo.TradeType == "自动赎回" && !HasPositionInfo)
                    {
                        //不存在委托信息，且是自动赎回批次，且没有持仓数直接跳过
                        continue;
                    }

                    processInfos.Add(processInfo);
                }
            }

            //保存最新的流程
            ETFTrendHelper.SavePlan(processInfos);
            //加载历史流程
            allTrendInfos.ForEach(e =>
            {
                CreateETFETFTrendInfoToViewData(e);
            });

            // The bound list and the trade-number choices come only from new plans.
            ProcessInfos = new ObservableCollection<ETFProcessInfo>(processInfos);
            processInfos.ForEach(p => {
                TradeNoInfos.Add(new ETFTradeNoInfo()
                {
                    TradeNoKey = p.TradeNo.ToString(),
                    TradeNoValue = p.TradeNo.ToString()
                });
            });
        }

    }
}
