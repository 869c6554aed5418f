/*
 * Backs a margin-trading query screen that lists historical new-share lottery wins over a date
 * range. The date setters keep parsed integer copies, and the query sends those integers. The load
 * path runs OnOpened or the command, then OnRefresh, Refresh and QueryLuckyAsync. QueryLuckyAsync
 * checks the range and fetches records through CreUser's API. It fills in missing stock accounts
 * and names, collects them in a private list, and then publishes a fresh collection on the UI
 * thread.
 */
using Bribebex.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// MEF exports this under a contract name as an IPlugin; NonShared gives each import its own
    /// instance, so the dates and results are never shared between screens.
    /// </summary>
    [Export("MarginNewShareGetQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginNewShareGetQueryViewModel : QueryPlugin
    {
        #region private field

        /// <summary>
        /// Integer forms of StartDate and EndDate; int.TryParse leaves 0 when the text is not a
        /// number.
        /// </summary>
        int startDateValue;
        int endDateValue;
        Global global;
        /// <summary>
        /// Buffer that is filled during a query and then copied into LuckyMatchInfos.
        /// </summary>
        List<HisLuckyInfoQryResponse> luckyInfos;
        #endregion

        #region public property

        public ObservableCollection<HisLuckyInfoQryResponse> LuckyMatchInfos
        {
            get { return GetValue(() => LuckyMatchInfos); }
            set { SetValue(() => LuckyMatchInfos, value); }
        }

        public string StartDate
        {
            get
            {
                return GetValue(() => StartDate);
            }
            set
            {
                SetValue(() => StartDate, value);
                // yyyyMMdd text parses to an integer whose order matches date order, so the later
                // comparison and the request can use plain ints.
                int.TryParse(StartDate, out startDateValue);
            }
        }

        public string EndDate
        {
            get
            {
                return GetValue(() => EndDate);
            }
            set
            {
                SetValue(() => EndDate, value);
                int.TryParse(EndDate, out endDateValue);
            }
        }

        #endregion

        #region construction

        public MarginNewShareGetQueryViewModel()
        {
            luckyInfos = new List<HisLuckyInfoQryResponse>();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Defaults the range and runs the first query only for the 法人机构 node type; other users
        /// must start the query themselves.
        /// </summary>
        public override async void OnOpened()
        {
            global = (Global)IoC.Get<IGlobal>();

            // Start is eight days back and end is one day back, a seven-day span that ends
            // yesterday.
            this.StartDate = DateTime.Now.AddDays(-8).ToString("yyyyMMdd");
            this.EndDate = DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
            if (CreUser.NodeType == NodeType.法人机构)
                await OnRefresh();  // 首次登陆查询
        }

        protected async override Task Refresh()
        {
            await this.QueryLuckyAsync();
        }
        #endregion

        #region private methods
        /// <summary>
        /// 现货申购中签查询
        /// </summary>
        public AsyncCommand QueryLuckyMatchCommand
        {
            get
            {
                // Each read builds a new AsyncCommand around the same handler.
                return new AsyncCommand(OnQueryLuckyMatchExecute);
            }
        }

        async Task OnQueryLuckyMatchExecute()
        {
            await this.OnRefresh();
        }

        private async Task QueryLuckyAsync()
        {
            // Compares the integers parsed by the StartDate and EndDate setters; a value that
            // fails to parse leaves 0, so this check can pass; the date format is checked below.
            if (this.startDateValue > this.endDateValue)
            {
                MessageBox.Warn("入参错误:【开始时间】不能大于【结束时间】!", "系统提示");
                return;
            }

            DateTime endDate, startDate;
            if (!DateTime.TryParseExact(this.EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out endDate)
                || !DateTime.TryParseExact(this.StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out startDate))
            {
                MessageBox.Warn("入参错误:日期格式应为yyyyMMdd!", "系统提示");
                return;
            }

            // A limit of 0 or less turns the span check off. With a limit of 30, a range whose day
            // difference is 31 is rejected.
            var LastDays = SettingService.Read<int>("QueryDaysLimit");
            if (LastDays > 0)
            {
                var totalDays = endDate.Subtract(startDate);
                if (totalDays.Days > LastDays)
                {
                    MessageBox.Info($"当前查询日期时间段，超过最大限制{LastDays}，请重新选择查询日期!", "提示");
                    return;
                }
            }

            // Cleared before the call, so a failed query publishes an empty list and the old rows
            // disappear.
            this.luckyInfos.Clear();

            Reply<HisLuckyInfoQryResponse> rsp = await this.QueryHisLuckyInfoAsync();

            if (rsp.HasError)
            {
                MessageBox.Error(rsp.ErrorInfo, "错误");
            }
            else if (rsp.Result.Count > 0)
            {
                for (var i = 0; i < rsp.Result.Count; i++)
                {
                    var item = rsp.Result[i];

                    // A record with no stock account gets one looked up from SecuUser's trade data
                    // by its exchange type, one awaited call per record.
                    if (string.IsNullOrEmpty(item.StockAccount))
                    {
                        var model = item;
                        model.StockAccount = await base.SecuUser.TradeData.GetStockAccountInfo(item.ExchangeType);
                    }
                    if (string.IsNullOrEmpty(item.StockName))
                    {
                        // If the lookup fails, the name becomes an empty string rather than
                        // stopping the loop.
                        var rrt = await this.GetStockInfoAsync(item.StockCode, item.ExchangeType);
                        item.StockName = rrt.HasError ? string.Empty : rrt.Response.StockName;
                    }

                    this.luckyInfos.Add(item);
                }
            }
            // Runs after errors as well, so the view always reflects the current buffer.
            Execute.OnUIThread(new Action(this.UpdateLuckyMatchInfos));
        }

        async Task<Reply<InputConfirmResponse>> GetStockInfoAsync(string stockCode, string exchangeType)
        {
            // Stock details come from SecuUser's company service, while the history query itself
            // goes through CreUser.
            InputConfirmRequest req = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = "0",
                StockCode = stockCode,
                ExchangeType = exchangeType
            };
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(req);
        }

        async Task<Reply<HisLuckyInfoQryResponse>> QueryHisLuckyInfoAsync()
        {
            HisLuckyInfoQryRequest req = new HisLuckyInfoQryRequest(CreUser)
            {
                StartDate = this.startDateValue,
                EndDate = this.endDateValue
            };
            return await CreUser.Api.QueryHisLuckyInfo(req);
        }
        #endregion

        void UpdateLuckyMatchInfos()
        {
            // Replaces the whole collection rather than editing the existing one.
            LuckyMatchInfos = new ObservableCollection<HisLuckyInfoQryResponse>(luckyInfos);
        }
    }

}
