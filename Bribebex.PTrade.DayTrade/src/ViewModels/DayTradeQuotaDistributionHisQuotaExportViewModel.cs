/*
 * Exports income for one past trading day's quota distribution. The export command queries that
 * day's historical deals and keeps those whose entrust numbers are listed in the account's config
 * section for the day. It shares each entrust's fee across its fills, builds one income record per
 * stock and hands the records to QuotaDistributionService. IsIdle is cleared at the start and set
 * back before every return.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    /// <summary>
    /// Under MEF's NonShared policy, each import of this export gets its own instance.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("DayTradeQuotaDistributionHisQuotaExportViewModel", typeof(IPlugin))]
    public class DayTradeQuotaDistributionHisQuotaExportViewModel : DayTradePlugin
    {
        public override bool IsSingle
        {
            get { return true; }
        }

        public DateTime DateStart
        {
            get { return GetValue(() => DateStart); }
            set { SetValue(() => DateStart, value); }
        }

        public DateTime DateEnd
        {
            get { return GetValue(() => DateEnd); }
            set { SetValue(() => DateEnd, value); }
        }

        public DateTime Date
        {
            get { return GetValue(() => Date); }
            set { SetValue(() => Date, value); }
        }

        /// <summary>
        /// The export reads only Date, which defaults to yesterday because it covers a single
        /// finished trading day.
        /// </summary>
        public DayTradeQuotaDistributionHisQuotaExportViewModel()
        {
            DateStart = DateTime.Today.AddDays(-30);
            DateEnd = DateTime.Today.AddDays(-1);
            Date = DateTime.Today.AddDays(-1);
        }

        public ICommand ExportCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    IsIdle = false;

                    var date = Date;
                    // The same yyyyMMdd string is used three ways: as an integer for the query, as
                    // the config section key and as the day passed to the export.
                    var day = date.ToString("yyyyMMdd");
                    var reply = await QueryHisDealAsync(day.CastTo<int>(0));
                    if (reply.HasError)
                    {
                        MessageBox.Error(reply.ErrorInfo, @"成交查询失败");
                        IsIdle = true;
                        return;
                    }

                    if (reply.Result.Count == 0)
                    {
                        MessageBox.Info(@"成交查询成功: 没有可以导出的数据!", @"提示");
                        IsIdle = true;
                        return;
                    }

                    // The config is stored per fund account, with one section per day. The keys of
                    // that section's items are the entrust numbers to export.
                    var configs = Config.Open(string.Format(@"Software\Bribebex\SecurityTrader\Users\{0}\QuotaDistribution.yconfig", SecuUser.FundAccount));
                    var config = configs[day];
                    var entrustNoList = config.Items.Select(i => i.Key).ToList();

                    // Deals are sorted by entrust number, newest first, and then by business id.
                    // Padding the ids with zeros to 28 characters lets string order match numeric
                    // order, so "100" sorts before "99" in descending order.
                    var hisDealInfos = reply.Result.Where(d => entrustNoList.Contains(d.EntrustNo))
                                                   .OrderByDescending(d => d.EntrustNo, new IntComparer())
                                                   .ThenByDescending(d => d.BusinessId.PadLeft(28, '0'))
                                                   .ToList();
                    if (hisDealInfos.Count() == 0)
                    {
                        MessageBox.Info(@"成交查询成功: 没有可以导出的数据!", @"提示");
                        IsIdle = true;
                        return;
                    }

                    var fundDealInfos = new List<DealQryResponse>();
                    // The fee is calculated once, on each entrust's total traded balance, and then
                    // split across its fills by their balance. For example, with a total of 1000
                    // and a fee of 5, a fill of 400 gets 5 × 400 / 1000 = 2.
                    foreach (var g in hisDealInfos.GroupBy(d => new { d.StockCode, d.ExchangeType, d.EntrustBS, d.EntrustNo }))
                    {
                        var businessBalanceSum = g.Sum(g0 => g0.BusinessBalance);
                        var sumBusinessFare = DayTradeHelper.CalculBusinessFare(g.Key.StockCode, g.Key.ExchangeType, g.Key.EntrustBS, businessBalanceSum);
                        foreach (var d in g)
                        {
                            // OccurAmount can be signed, so its absolute value is used and
                            // BusinessAmount is always non-negative.
                            var amount = Math.Abs(d.OccurAmount);
                            var info = new DealQryResponse
                            {
                                StockCode = d.StockCode,
                                StockName = d.StockName,
                                ExchangeType = d.ExchangeType,
                                EntrustBS = d.EntrustBS,
                                EntrustNo = d.EntrustNo,
                                BusinessAmount = amount,
                                BusinessPrice = d.BusinessPrice,
                                BusinessBalance = d.BusinessBalance,
                                BusinessFare = sumBusinessFare * d.BusinessBalance / businessBalanceSum,
                                BusinessId = d.BusinessId
                            };
                            fundDealInfos.Add(info);
                        }
                    }

                    var incomeInfos = new List<DayTradeIncomeInfo>();
                    // This second grouping uses only stock and exchange. HandleDealInfos therefore
                    // receives buys and sells from every entrust of that stock together.
                    foreach (var g in fundDealInfos.GroupBy(i => new { i.StockCode, i.ExchangeType }))
                    {
                        var incomeInfo = DayTradeIncomeInfo.CreateIncomeInfo(g.Key.StockCode, g.Key.ExchangeType);
                        incomeInfo.HandleDealInfos(new List<IDealQryResponse>(g.ToList()));
                        incomeInfos.Add(incomeInfo);
                    }

                    QuotaDistributionService.ExportIncomeInfos(incomeInfos, day, false);

                    MessageBox.Success("导出完成!", @"提示");
                    IsIdle = true;
                });
            }
        }

        private async Task<Reply<HisDealQryResponse>> QueryHisDealAsync(int date)
        {
            // Start and end are the same date, so the query covers exactly one day.
            var request = new HisDealQryRequest(SecuUser) { StartDate = date, EndDate = date };
            var reply = await SecuUser.Api.QueryHisDeal(request);
            return reply;
        }
    }
}
