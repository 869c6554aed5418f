using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.Communication;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Algo group ids that AlgoBarService compares its GroupId with; SuperStyle is the multi-account group 175 that the
    /// constructor and QuerySchemeList name, the others are compared only and match no group this version opens.
    /// </summary>
    public enum LeafGroup
    {
        SuperStyle = 175,
        Advance = -1,
        Basktet = -2,
        Repay = -3
    }

    /// <summary>
    /// Algo group of the algo order web page (AlgoEntrustWebBrowserViewModel): compared only, like LeafGroup's
    /// negative ids, and matching no group this version opens.
    /// </summary>
    public static class AlgoService
    {
        public const int AlgoEntrust = -4;
    }

    public partial class AlgoBarService
    {
        private static bool NDhtbewkUh;

        private readonly object lockAlgoEntrustInfos = new object();

        private readonly object lockAlgoDealInfos = new object();

        private readonly object lockTaskStatus = new object();

        private readonly object mSchemeInfos = new object();

        private List<int> dayTradeStrategyList = new List<int>();

        private ConcurrentDictionary<long, double> schemeScheduleDictionary = new ConcurrentDictionary<long, double>();

        /// <summary>
        /// Set when a push says the current scheme's instructions changed; the refresh timer reloads them.
        /// </summary>
        private bool TimerUpdateDetail;

        /// <summary>
        /// Set when a scheme row was updated; the refresh timer reloads today's scheme schedules.
        /// </summary>
        private bool TimerUpdatePlan;

        private bool IsInitCurrSchemeInfo;

        /// <summary>
        /// Tab shown under the scheme list (0: the scheme's instructions).
        /// </summary>
        public int OptionMenuSelectedIndex
        {
            get { return GetValue(() => OptionMenuSelectedIndex); }
            set { SetValue(() => OptionMenuSelectedIndex, value); }
        }

        /// <summary>
        /// Nothing in the tree keeps or reads a bond price, so the constructors' call has nothing to fetch or fill.
        /// </summary>
        private void GetBondBestPrice(object state)
        {
        }

        private async void LoadAlgoInfos(long schemeCode)
        {
            try
            {
                await CurrUserQueryAlgoEnityAsync();
                await (schemeCode > 0 ? RefreshSchemeInfos(schemeCode) : RefreshSchemeInfos());
                await CurrUserQueryAlgoScheduleOfTodayAsync();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        private async void TryRefreshSchemeInfos(long schemeCode)
        {
            try
            {
                await (schemeCode > 0 ? RefreshSchemeInfos(schemeCode) : RefreshSchemeInfos());
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Loads the selected scheme's instructions (when they belong to another scheme), then its orders and deals.
        /// </summary>
        private async Task VIothxMisC()
        {
            try
            {
                var scheme = CurrSchemeInfo;
                if (scheme == null || CurrUser == null)
                {
                    return;
                }
                if (SchemeDetailInfos.FirstOrDefault()?.SchemeCode != scheme.SchemeCode)
                {
                    await AlgoDetailInfoQuery();
                }
                await QueryEntrustReportQuery();
                await QueryDealReportQuery();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        private async void RefreshByTimer()
        {
            try
            {
                if (TimerUpdatePlan)
                {
                    TimerUpdatePlan = false;
                    await CurrUserQueryAlgoScheduleOfTodayAsync();
                }
                if (TimerUpdateDetail)
                {
                    TimerUpdateDetail = false;
                    await AlgoDetailInfoQuery();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// An instruction push for the selected scheme and stock: its instructions are reloaded on the next timer tick.
        /// </summary>
        private void FillStockData(long schemeCode, string stockCode, string reportCode, string marketNo)
        {
            if (IsH5Mode || schemeCode == CurrSchemeInfo?.SchemeCode)
            {
                TimerUpdateDetail = true;
            }
        }

        /// <summary>
        /// A fund-deal push: the order it names is reloaded into the order list, and the deals of the selected scheme with it.
        /// </summary>
        private void UpdateSchemes(IT2UnPacker unpack)
        {
            long schemeCode = unpack.GetInt64(Field.FIELD_SCHEME_CODE);
            string entrustNo = unpack.GetStr(Field.FIELD_ENTRUST_NO);
            string stockCode = unpack.GetStr(Field.FIELD_STOCK_CODE);
            string marketNo = unpack.GetStr(Field.FIELD_MARKET_NO);
            QueryEntrustAlgoById(entrustNo, schemeCode, stockCode, marketNo);
            if (schemeCode == CurrSchemeInfo?.SchemeCode)
            {
                Task.Run(() => QueryDealReportQuery());
            }
        }

        /// <summary>
        /// Whether the algo order panel was opened from an outside tool (it then takes no advised
        /// authorised amount); nothing of this version opens it so.
        /// </summary>
        public bool IsFromExternalTool { get; set; }

        /// <summary>
        /// The white list of a strategy: the stocks, ratios and states the counter holds for it on the
        /// service's exchange (018's algo order panel).
        /// </summary>
        public async Task<Reply<QueryStrategyStockCodeResponse>> QueryStrategyStockCode(int strategyProviderId, int strategyId)
        {
            var request = new QueryStrategyStockCodeRequest(CurrUser)
            {
                OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.CurrUser as User),
                ExchangeType = ExchangeType,
                StrategyProviderId = strategyProviderId,
                StrategyId = strategyId
            };
            return await CurrApi.QueryStrategyStockCode(request);
        }
    }
}
