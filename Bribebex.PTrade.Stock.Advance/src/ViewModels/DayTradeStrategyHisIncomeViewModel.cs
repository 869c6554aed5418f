/*
 * Loads day-trade strategy floating income records for one scheme, strategy number and date, and
 * exposes them as a bindable collection. The constructor stores the query parameters and sets up
 * an empty collection. OnOpened builds a request that uses that date as both begin and end, awaits
 * the API call through QuerySchemeHisTotalInfo, and then replaces the collection with what it got.
 */
using TORREBEX.WPF.Controls;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 策略盈亏视图模型
    /// </summary>
    public class DayTradeStrategyHisIncomeViewModel : Plugin
    {
        private int _beginDate;
        private string _schemeCode;
        public ObservableCollection<DayTradeStrategyFloatIncomeQryResponse> HisSchemeDetailInfos
        {
            get { return GetValue(() => HisSchemeDetailInfos); }
            set { SetValue(() => HisSchemeDetailInfos, value); }
        }

        private int _strategyNo;

        /// <summary>
        /// 构造
        /// </summary>
        public DayTradeStrategyHisIncomeViewModel(int initDate, string schemeCode, int strategyNo)
        {
            _beginDate = initDate;
            _schemeCode = schemeCode;
            _strategyNo = strategyNo;
            // The list stays empty until OnOpened finishes, so bindings have something to show
            // before the query returns.
            HisSchemeDetailInfos = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>();
        }

        /// <summary>
        /// On an error reply the message box is shown and the collection is replaced with an empty
        /// one; otherwise only rows with InitDate on or after the begin date are kept.
        /// </summary>
        public async override void OnOpened()
        {
            List<DayTradeStrategyFloatIncomeQryResponse> hisSchemeDetailInfos = new List<DayTradeStrategyFloatIncomeQryResponse>();
            var request = new DayTradeStrategyFloatIncomeQryRequest(SecuUser)
            {
                BeginDate = _beginDate,
                EndDate = _beginDate,
                SchemeCode = _schemeCode,
                StrategyNo = _strategyNo
            };
            var reply = await QuerySchemeHisTotalInfo(request);
            if (reply.HasError)
            {
                Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, Properties.Resources.Prompt);
            }
            else
            {
                // Rows dated before _beginDate are dropped here as well, although the request
                // already used that date for both bounds.
                hisSchemeDetailInfos = new List<DayTradeStrategyFloatIncomeQryResponse>(reply.Result.Where(o => o.InitDate >= _beginDate));
            }
            HisSchemeDetailInfos = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>(hisSchemeDetailInfos);
        }

        /// <summary>
        /// 查询策略历史运行方案统计数据
        /// </summary>
        private async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QuerySchemeHisTotalInfo(DayTradeStrategyFloatIncomeQryRequest request)
        {
            // Calls through SecuUser.Api so OnOpened can await a Reply that carries either Result
            // or HasError with ErrorInfo.
            return await SecuUser.Api.QueryDayTradeStrategyFloatIncome(request);
        }
    }
}
