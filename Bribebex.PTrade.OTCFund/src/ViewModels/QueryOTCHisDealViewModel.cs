/*
 * Runs a date-range query for historical deals and shows the rows in a bindable collection. The
 * date bounds are yyyyMMdd integers. The Refresh override and QueryCommand both run the same
 * ExecuteQuery path. That path validates the range, clears the rows, awaits the service API and
 * then restores IsIdle.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// NonShared makes the container create a new instance for every import of this plugin
    /// contract.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("QueryOTCHisDealViewModel", typeof(IPlugin))]
    public class QueryOTCHisDealViewModel : QueryPlugin
    {

        public QueryOTCHisDealViewModel()
        {
            this.Title = "历史成交查询";

            HisDealInfos = new ObservableCollection<SecumHisDealInfoQryResponse>();

            // Both dates start as the day before today. The date is formatted as yyyyMMdd and
            // parsed to an int so it matches the date properties.
            var endDate = int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            EndDate = BeginDate = endDate;
        }

        public ObservableCollection<SecumHisDealInfoQryResponse> HisDealInfos
        {
            get { return GetValue(() => HisDealInfos); }
            set { SetValue(() => HisDealInfos, value); }
        }

        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        protected override async Task Refresh()
        {
            await ExecuteQuery();
        }

        public AsyncCommand QueryCommand
        {
            get
            {
                // Each read of this property builds a new command wrapping ExecuteQuery.
                return new AsyncCommand(ExecuteQuery);
            }
        }

        private async Task ExecuteQuery()
        {
            // Equal dates pass, so a single-day query is allowed.
            if (BeginDate > EndDate)
            {
                MessageBox.Warn("日期区间不正确", "输入错误");
                return;
            }
            var bDate = DateTime.ParseExact(BeginDate.ToString(), "yyyyMMdd", null);
            var eDate = DateTime.ParseExact(EndDate.ToString(), "yyyyMMdd", null);
            // A DayLimit of zero or less turns the span check off. With a limit of 30, a 31-day
            // span is rejected and a 30-day span passes.
            var dayLimit = SettingService.Read<int>("DayLimit");
            if (dayLimit > 0)
            {
                var ts = eDate.Subtract(bDate);
                if (ts.Days > dayLimit)
                {
                    MessageBox.Info(string.Format("查询日期范围不能大于{0}天", dayLimit), "提示");
                    return;
                }
            }
            this.IsIdle = false;
            // The old rows are cleared before awaiting, so after an error the list stays empty.
            this.HisDealInfos.Clear();

            var result = await QuerySecumHisDealInfo(BeginDate, EndDate);
            if (result.HasError)
                MessageBox.Error(result.ErrorInfo, "查询历史成交出错");
            else
                this.HisDealInfos = new ObservableCollection<SecumHisDealInfoQryResponse>(result.Result);

            this.IsIdle = true;
        }

        async Task<Reply<SecumHisDealInfoQryResponse>> QuerySecumHisDealInfo(int beginDate, int endDate)
        {
            // The request carries the base class's SecuUser together with the unchanged integer
            // dates.
            var qryRequest = new SecumHisDealInfoQryRequest(SecuUser)
            {
                BeginDate = beginDate,
                EndDate = endDate,
            };
            return await OTCFundService.Instance.Api.QuerySecumHisDealInfo(qryRequest);
        }

    }
}
