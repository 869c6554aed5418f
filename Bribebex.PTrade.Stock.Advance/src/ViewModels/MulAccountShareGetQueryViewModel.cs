/*
 * Queries HisLuckyInfo records for every account in AccountInfos over a yyyyMMdd date range and
 * shows them in LuckyMatchInfos. The StartDate and EndDate strings keep integer copies in
 * startdate and enddate, which are used both to compare the dates and to build each request. A
 * query runs on Refresh, through QueryLuckyMatchCommand, and when AccountInfos is assigned. Each
 * run checks the dates and the QueryLimits setting, queries the accounts one after another, and
 * adds a holder account, stock name and fund account to each row. It then publishes a new
 * collection on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a separate instance for each import, so each instance has its own
    /// dates, accounts and results.
    /// </summary>
    [Export("MulAccountShareGetQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountShareGetQueryViewModel : QueryPlugin
    {
        /// <summary>
        /// If the string does not parse, TryParse sets this to 0.
        /// </summary>
        private int startdate;
        private int enddate;
        public ObservableCollection<Bribebex.TradeApi.HisLuckyInfoQryResponse> LuckyMatchInfos
        {
            get { return GetValue(() => LuckyMatchInfos); }
            set { SetValue(() => LuckyMatchInfos, value); }
        }

        /// <summary>
        /// This buffer is reused by every run: it is cleared at the start of a run and copied into
        /// LuckyMatchInfos at the end.
        /// </summary>
        private List<Bribebex.TradeApi.HisLuckyInfoQryResponse> localztzq = new List<HisLuckyInfoQryResponse>();

        public string StartDate
        {
            get { return GetValue(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);
                // A yyyyMMdd value read as an integer sorts in calendar order, because the year
                // sits in the highest digits, so the integer comparison in ExecuteQueryLuckyMatch
                // orders the dates correctly.
                int.TryParse(StartDate, out startdate);
            }
        }

        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                int.TryParse(EndDate, out enddate);
            }
        }

        /// <summary>
        /// The default range runs from eight days ago to yesterday. Parsed back as dates, these
        /// give a span of 7 days, so a QueryLimits value of 7 or more allows it.
        /// </summary>
        public MulAccountShareGetQueryViewModel()
        {
            DateTime now = DateTime.Now;
            now = now.AddDays(-8);
            this.StartDate = now.ToString("yyyyMMdd");
            now = System.DateTime.Now;
            now = now.AddDays(-1);
            this.EndDate = now.ToString("yyyyMMdd");
        }


        protected override async Task Refresh()
        {
            await this.ExecuteQueryLuckyMatch();
        }



        public List<MulAccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set
            {
                // The callback reruns the query with the new account list.
                SetValue(() => AccountInfos, value, async () =>
                {
                    await this.ExecuteQueryLuckyMatch();
                });
            }
        }


        public AsyncCommand QueryLuckyMatchCommand
        {
            get
            {
                // Each read creates a new command object bound to the same query method.
                return new AsyncCommand(ExecuteQueryLuckyMatch);
            }
        }

        private async Task ExecuteQueryLuckyMatch()
        {
            if (startdate > enddate)
            {
                MessageBox.Warn("起始日期不能大于终止日期！");
                return;
            }
            else
            {
                DateTime endDate;
                DateTime startDate;
                if (!System.DateTime.TryParseExact(this.EndDate, "yyyyMMdd", null, DateTimeStyles.None, out endDate)
                    || !System.DateTime.TryParseExact(this.StartDate, "yyyyMMdd", null, DateTimeStyles.None, out startDate))
                {
                    MessageBox.Warn("日期格式不正确！");
                    return;
                }
                // A value of 0 or less turns off the span limit. For example, with a limit of 7, a
                // span of 7 days is allowed and a span of 8 days is rejected.
                int querylimits = SettingService.Read<int>("QueryLimits");
                if (querylimits > 0)
                {
                    if (endDate.Subtract(startDate).Days > querylimits)
                    {
                        MessageBox.Info(string.Format("请设置相应日期，历史记录查询最多按【{0}】天查询！", querylimits), "查询限制");
                        return;
                    }
                }


                // Every early return happens before IsIdle is cleared, so a rejected query never
                // leaves the view busy.
                if (AccountInfos == null)
                {
                    return;
                }

                this.IsIdle = false;
                this.localztzq.Clear();

                foreach (MulAccountInfo accountInfo in AccountInfos) 
                {
                    var result = await QueryLuckyMatch(accountInfo.SecuUser);
                    if (result.HasError)
                    {
                        MessageBox.Error(result.ErrorInfo, "查询错误");
                        // An error stops the remaining accounts, but the rows already gathered are
                        // still published below and IsIdle is restored.
                        break;
                    }
                    if (result.Result.Count > 0)
                    {
                        foreach (var item in result.Result)
                        {
                            HisLuckyInfoQryResponse response = item;
                            // The holder account comes from the account being iterated.
                            response.StockAccount = await accountInfo.SecuUser.TradeData.GetStockAccountInfo(item.ExchangeType);
                            var res = await RequestStockHolder(item.StockCode, item.ExchangeType);
                            // If the lookup fails, the stock name is left blank and the row is
                            // kept.
                            response.StockName = res.HasError ? string.Empty : res.Response.StockName;
                            response.FundAccount = accountInfo.Account;
                            this.localztzq.Add(response);
                        }
                    }
                }

                Execute.OnUIThread(() =>
                {
                    // The buffer is copied into a new collection so that the bound view receives a
                    // single replacement.
                    this.LuckyMatchInfos = new ObservableCollection<HisLuckyInfoQryResponse>(this.localztzq);
                });

                this.IsIdle = true;
            }
        }


        private async Task<Reply<InputConfirmResponse>> RequestStockHolder(string stockCode, string exchangeType)
        {
            // The stock-info lookup uses this plugin's SecuUser, not the user of the account being
            // iterated.
            InputConfirmRequest inputConfirm = new InputConfirmRequest(this.SecuUser) { EntrustProp = "0", StockCode = stockCode, ExchangeType = exchangeType };
            var result = await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(inputConfirm);
            return result;
        }

        private async Task<Reply<HisLuckyInfoQryResponse>> QueryLuckyMatch(SecuUser user)
        {
            // The request uses the integer copies of the dates, not the DateTime values parsed
            // during validation.
            Bribebex.TradeApi.HisLuckyInfoQryRequest request = new Bribebex.TradeApi.HisLuckyInfoQryRequest(user)
            {
                StartDate = startdate,
                EndDate = enddate,
            };
            return await user.Api.QueryHisLuckyInfo(request);
        }
    }
}
