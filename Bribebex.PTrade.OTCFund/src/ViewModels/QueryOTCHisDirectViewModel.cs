/*
 * Queries historical direct-sales applications over a date range and shows them in HisDirectInfos.
 * The range defaults to yesterday, must run forwards and may be capped by the "QueryLimitDays"
 * setting. The refresh path and QueryCommand both run the same query, and only rows that pass the
 * overridable Lists filter are kept. The flags set in the constructor choose which of the fund,
 * trader or auditor columns the view shows.
 */
namespace Bribebex.PTrade.OTCFund.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;

    using Bribebex.PTrade.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.WPF.Core;
    using Bribebex.TradeApi;

    /// <summary>
    /// NonShared gives each import its own instance, so the date range and results are not shared
    /// between screens.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCHisDirectViewModel", typeof(IPlugin))]
    public class QueryOTCHisDirectViewModel : QueryPlugin
    {
        #region 公共属性
        public ObservableCollection<OTCHisDirectQryResponse> HisDirectInfos
        {
            get { return this.GetValue(() => HisDirectInfos); }
            set { this.SetValue(() => HisDirectInfos, value); }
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

        public bool ShowFund
        {
            get { return this.GetValue(() => ShowFund); }
            set { this.SetValue(() => ShowFund, value); }
        }

        public bool ShowTrader
        {
            get { return this.GetValue(() => ShowTrader); }
            set { this.SetValue(() => ShowTrader, value); }
        }

        public bool ShowAuditer
        {
            get { return this.GetValue(() => ShowAuditer); }
            set { this.SetValue(() => ShowAuditer, value); }
        }
        #endregion
        public QueryOTCHisDirectViewModel()
        {
            this.Title = "历史申请查询";
            this.HisDirectInfos = new ObservableCollection<OTCHisDirectQryResponse>();
            // Both dates hold yesterday as an integer in GlobalConst.DATE_FORMAT, and
            // QueryUnitValue parses them back with that same format.
            this.EndDate = this.BeginDate = Int32.Parse(DateTime.Now.AddDays(-1).ToString(GlobalConst.DATE_FORMAT));
            // In direct mode, kind '0' shows the trader and any other kind, or a null operator,
            // shows the auditor. Outside direct mode only ShowFund is set.
            if (this.Global.IsOTCDirectMode)
            {
                this.ShowTrader = this.Global.OTCOperator?.OperatorKind == '0';
                this.ShowAuditer = !this.ShowTrader;
            }
            else
            {
                this.ShowFund = true;
            }
        }

        protected override async Task Refresh()
        {
            await QueryUnitValue();
        }

        /// <summary>
        /// 查询
        /// </summary>
        public AsyncCommand QueryCommand
        {
            // Each read builds a new AsyncCommand around the same query method.
            get { return new AsyncCommand(QueryUnitValue); }
        }
        private async Task QueryUnitValue()
        {
            // The check compares the raw integers and runs before any parsing.
            if (this.BeginDate > this.EndDate)
            {
                MessageBox.Warn("起始日期不能晚于结束日期", "温馨提示");
                return;
            }
            var begintDate = DateTime.ParseExact(this.BeginDate.ToString(), GlobalConst.DATE_FORMAT, null);
            var endDate = DateTime.ParseExact(this.EndDate.ToString(), GlobalConst.DATE_FORMAT, null);
            // A limit of zero or less disables the span check.
            int limitDays = SettingService.Read<int>("QueryLimitDays");
            if (limitDays > 0)
            {
                var timespan = endDate.Subtract(begintDate);
                // Days counts whole days, so with a limit of 30, dates 30 days apart pass and 31
                // days apart are rejected.
                if (timespan.Days > limitDays)
                {
                    MessageBox.Info($"最多只能查询{limitDays}天的数据", "提示");
                    return;
                }
            }

            // IsIdle is false while the request runs, and old rows are cleared so a failed query
            // leaves an empty list.
            this.IsIdle = false;
            this.HisDirectInfos.Clear();
            var ret = await this.QueryHisDirectAsync(this.Global.OTCOperator?.OperatorNo,this.Global.OTCOperator?.OpPassword,this.BeginDate, this.EndDate);
            if (ret.HasError)
            {
                MessageBox.Error(ret.ErrorInfo, "温馨提示");
            }
            else
            {
                // The collection is replaced, not filled in place, and rows go through the Lists
                // filter that subclasses may override.
                this.HisDirectInfos = new ObservableCollection<OTCHisDirectQryResponse>(ret.Result.Where(Lists));
            }
            this.IsIdle = true;
        }

        /// <summary>
        /// Whether the list shows a direct order of the reply: every one here.
        /// </summary>
        protected virtual bool Lists(OTCHisDirectQryResponse info) => true;

        /// <summary>
        /// The operator number and password are read with ?., so a missing operator sends nulls.
        /// </summary>
        private async Task<Reply<OTCHisDirectQryResponse>> QueryHisDirectAsync(string operatorNo,string opPassword,int beginDate,int endDate)
        {
            var req = new OTCHisDirectQryRequest(this.SecuUser)
            {
                OperatorNo = operatorNo,
                OpPassword = opPassword,
                BeginDate = beginDate,
                EndDate = endDate
            };

            return await OTCFundService.Instance.Api.OTCHisDirectQry(req);
        }
    }
}
