using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Members of the day-trade strategy screen that its pieces call and no piece holds.
    /// </summary>
    public partial class DayTradeStrategyViewModel
    {
        /// <summary>
        /// Init dates of the history rows the user expanded (DetailView_Expanded/_Collapsed), re-expanded
        /// when the history list is reloaded.
        /// </summary>
        private List<int> _expandedInitDates = new List<int>();

        /// <summary>
        /// The float-income records of the last history load, grouped by date into HisSchemeDetailInfos.
        /// </summary>
        private List<DayTradeStrategyFloatIncomeQryResponse> floatIncomeInfos = new List<DayTradeStrategyFloatIncomeQryResponse>();

        /// <summary>
        /// The details checked before a scheme-detail reload, checked again afterwards.
        /// </summary>
        private List<StrategySchemeDetailQryResponse> checkedSchemeDetailInfos = new List<StrategySchemeDetailQryResponse>();

        /// <summary>
        /// The first load, started when the screen is made: the strategy list, then the first
        /// strategy's scheme details.
        /// </summary>
        private void CallFirstDayTradeStrategyDevInfo()
        {
            TaskHelper.Run<object>(Init);
        }

        /// <summary>
        /// The load when the screen opens: the history income and the income of the checked details.
        /// </summary>
        private async Task AutoRefreshIncomeInfos()
        {
            await Task.WhenAll(LoadHisIncomeInfos(), RefreshIncomeInfos());
        }

        /// <summary>
        /// Reloads the income of the checked scheme details.
        /// </summary>
        private async Task RefreshIncomeInfos()
        {
            if (StrategyInfo == null)
            {
                return;
            }
            List<string> schemeDetailNos;
            lock (_lock)
            {
                schemeDetailNos = SchemeDetailInfos.Where(x => x.IsChecked).Select(x => x.SchemeDetailNo).ToList();
            }
            await GetIncomeInfos(schemeDetailNos);
        }

        /// <summary>
        /// Queries the float income of each scheme detail between the start and end dates into
        /// IncomeInfos; the first error is shown and ends the query.
        /// </summary>
        private async Task GetIncomeInfos(List<string> schemeDetailNos)
        {
            IncomeInfos.Clear();
            foreach (var schemeDetailNo in schemeDetailNos)
            {
                var reply = await QueryFloatIncome(new DayTradeStrategyFloatIncomeQryRequest(SecuUser)
                {
                    StrategyNo = StrategyInfo.StrategyNo,
                    SchemeDetailNo = schemeDetailNo,
                    BeginDate = startDate,
                    EndDate = endDate
                });
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, Constant.TIPS);
                    return;
                }
            }
        }

        /// <summary>
        /// Whether a scheme detail's amount still counts against its code's holding: every status
        /// but '5', the one the detail reload never re-checks.
        /// </summary>
        private bool IsSchemeDetailCounted(StrategySchemeDetailQryResponse detail)
        {
            return detail.SchemeDetailStatus != '5';
        }

        /// <summary>
        /// Exports the history income (each day's codes, then the day's total) to a CSV file.
        /// </summary>
        private void ExportHisDetail()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(nameof(DayTradeStrategyFloatIncomeQryResponse.InitDate));
            dataTable.Columns.Add(nameof(DayTradeStrategyFloatIncomeQryResponse.SchemeCode));
            dataTable.Columns.Add(nameof(DayTradeStrategyFloatIncomeQryResponse.IncomeBalance));
            foreach (var info in HisSchemeDetailInfos)
            {
                foreach (var code in info.SchemeCodeInfos)
                {
                    dataTable.Rows.Add(code.InitDate, code.SchemeCode, code.IncomeBalance);
                }
                dataTable.Rows.Add(info.InitDate, string.Empty, info.TotalIncomeBalance);
            }
            FileHelper.ExportCSVFile(dataTable, System.DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss") + "_Day");
        }
    }

    /// <summary>
    /// Scheme-detail status the screen compares: the screen's own comments give 1 as running.
    /// </summary>
    internal static class DayTradeStrategyDetailStatus
    {
        internal const char Running = '1';
    }
}
