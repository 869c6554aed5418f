/*
 * Queries historical entrust records for a chosen date range through the OTC fund trade API and
 * exposes them as an observable list. Both Refresh and QueryCommand run QueryData, which checks
 * the range, applies the optional "MaxDays" limit, clears the list, awaits QueryHisEntrust and
 * then either shows the error or swaps in the returned rows. IsIdle is set false around the API
 * call.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCHisEntrustViewModel", typeof(IPlugin))]
    public class QueryOTCHisEntrustViewModel : QueryPlugin
    {
        public QueryOTCHisEntrustViewModel()
            : base()
        {
            this.Title = "历史委托";

            this.HisEntrustInfos = new ObservableCollection<SecumHisEntrustQryResponse>();

            // Dates are held as yyyyMMdd integers, and the default is yesterday.
            this.EndDate = int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));

            // The default range covers a single day.
            this.BeginDate = this.EndDate;
        }

        public ObservableCollection<SecumHisEntrustQryResponse> HisEntrustInfos
        {
            get { return this.GetValue(() => HisEntrustInfos); }
            set { this.SetValue(() => HisEntrustInfos, value); }
        }

        public int BeginDate
        {
            get { return this.GetValue(() => BeginDate); }
            set { this.SetValue(() => BeginDate, value); }
        }

        public int EndDate
        {
            get { return this.GetValue(() => EndDate); }
            set { this.SetValue(() => EndDate, value); }
        }

        protected override async System.Threading.Tasks.Task Refresh()
        {
            await this.QueryData();
        }

        public AsyncCommand QueryCommand
        {
            get
            {
                // Each read of this property builds a new command instance.
                return new AsyncCommand(async () =>
                {
                    await this.QueryData();
                });
            }
        }

        private async System.Threading.Tasks.Task QueryData()
        {
            // Comparing yyyyMMdd integers directly gives date order because the year, month and
            // day digits run from most to least significant.
            if (this.BeginDate > this.EndDate)
            {
                MessageBox.Warn("查询日期须保持一致", "提示!");
                return;
            }
            DateTime dateTime_Begin = DateTime.ParseExact(this.BeginDate.ToString(), "yyyyMMdd", null);
            DateTime dateTime_End = DateTime.ParseExact(this.EndDate.ToString(), "yyyyMMdd", null);
            // A MaxDays value of zero or less turns the span limit off. For example, the 1st to
            // the 31st of a month spans 30 days, which passes when MaxDays is 30.
            int max_days = SettingService.Read<int>("MaxDays");
            if (max_days > 0)
            {
                TimeSpan ts_dayBetween = dateTime_End.Subtract(dateTime_Begin);
                if (ts_dayBetween.Days > max_days)
                {
                    MessageBox.Info(string.Format("查询天数不能超过{0}天!", max_days), "查询提示!");
                    return;
                }
            }
            this.IsIdle = false;
            // The list is cleared before the call, so it stays empty when the reply has an error.
            this.HisEntrustInfos.Clear();
            var result = await this.QueryHisEntrust(this.BeginDate, this.EndDate);
            if (result.HasError)
                MessageBox.Error(result.ErrorInfo, "出错了!");
            else
                this.HisEntrustInfos = new ObservableCollection<SecumHisEntrustQryResponse>(result.Result);
            this.IsIdle = true;
        }

        private async System.Threading.Tasks.Task<Reply<SecumHisEntrustQryResponse>> QueryHisEntrust(int beginDate,int endDate)
        {
            // The request is built for the current SecuUser, with the range passed through
            // unchanged.
            var req = new SecumHisEntrustQryRequest(this.SecuUser)
            {
                BeginDate = beginDate,
                EndDate=endDate
            };
            return await OTCFundService.Instance.Api.QuerySecumHisEntrust(req);
        }
    }
}
