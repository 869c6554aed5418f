/*
 * Queries historical entrust records for a date range and shows them in a collection the view
 * binds to. OnOpened seeds the start and end date strings from settings, and their setters also
 * keep integer copies that drive validation and the request. QueryCommand leads to
 * Refresh_Internal, which checks the order, format and allowed span of the dates, clears the
 * cached list, awaits the API call, keeps the matching records and then replaces HisEntrustInfos
 * on the UI thread. The cached list and the bound collection are separate, so the table changes
 * only when UpdateTableData runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 历史委托查询
    /// </summary>
    [Export("AHQueryHisEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class AHQueryHisEntrustViewModel : QueryPlugin
    {
        /// <summary>
        /// 历史委托
        /// </summary>
        public ObservableCollection<SecuprtHisEntrustQryResponse> HisEntrustInfos { get { return GetValue(() => HisEntrustInfos); } set { SetValue(() => HisEntrustInfos, value); } }     

        /// <summary>
        /// 所有历史委托
        /// </summary>
        List<SecuprtHisEntrustQryResponse> _allHisEntrustInfos;

        /// <summary>
        /// Integer copies of StartDate and EndDate, written by their setters. A failed parse leaves
        /// 0, so an empty end date fails the order check against any positive start date.
        /// </summary>
        int beginDate = 0;
        int finishDate = 0;
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get { return GetValue(() => this.StartDate); } set { SetValue(() => this.StartDate, value); int.TryParse(this.StartDate, out beginDate); } }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get { return GetValue(() => this.EndDate); } set { SetValue(() => this.EndDate, value); int.TryParse(this.EndDate, out finishDate); } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AHQueryHisEntrustViewModel()
        {
            // Both collections start empty, so the table binding and UpdateTableData have non-null
            // targets before the first query.
            _allHisEntrustInfos = new List<SecuprtHisEntrustQryResponse>();
            this.HisEntrustInfos = new ObservableCollection<SecuprtHisEntrustQryResponse>();
        }

        /// <summary>
        /// 窗口打开的时候触发
        /// </summary>
        public override void OnOpened()
        {
            // Formatting as yyyyMMdd keeps the strings parseable by both the setters' TryParse and
            // the later exact-format check.
            this.StartDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            this.EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
        }

        /// <summary>
        /// 加载委托数据
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            //刷新列表数据
            await this.Refresh_Internal();
        }

        /// <summary>
        /// 刷新列表数据（内部）
        /// </summary>
        /// <returns></returns>
        private async Task Refresh_Internal()
        {
            // Eight-digit yyyyMMdd integers sort in the same order as the dates because the year
            // digits lead, so a plain integer comparison is enough.
            if (this.beginDate > this.finishDate)
            {
                MessageBox.Warn("开始日期不能大于结束日期", "提示");
                return;
            }

            //时间校验
            // The query stops if the date text is not exactly eight digits in yyyyMMdd form,
            // even though TryParse in the setter accepted it.
            DateTime endDate, startDate;
            if (!DateTime.TryParseExact(this.EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out endDate)
                || !DateTime.TryParseExact(this.StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out startDate))
            {
                MessageBox.Warn("日期格式不正确", "提示");
                return;
            }
            // A setting of zero or below skips the span limit. With 30, a range whose end minus
            // start is 31 days is rejected, while exactly 30 days passes because the check is
            // strictly greater.
            int showDays = SettingService.Read<int>("AH_HistoryEntrustDays");
            if (showDays > 0)
            {
                TimeSpan timeSpan = (endDate - startDate);
                if (timeSpan.Days > showDays)
                {
                    MessageBox.Info(string.Format("查询时间跨度大于{0}天，查询失败，请重新选择查询日期。", showDays), "提示");
                    return;
                }
            }

            // Clearing before the call means that an API error or an empty result refreshes the
            // table to empty instead of leaving the previous query's rows.
            this._allHisEntrustInfos.Clear();
            var result = await this.GetHisEntrustInfos();
            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, "泰和历史委托查询");
            }
            else if (result.Result.Count > 0)
            {
                var quueryAll = result.Result;
                // Only records whose EntrustProp equals the value sent as EnEntrustProp in the
                // request are kept, so the request's filter is applied again locally.
                this._allHisEntrustInfos.AddRange(quueryAll.Where(e => e.EntrustProp == "\0"));
            }

            //处理逻辑结束后  更新在UI
            Execute.OnUIThread(UpdateTableData);
        }

        /// <summary>
        /// 查询历史委托
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<SecuprtHisEntrustQryResponse>> GetHisEntrustInfos()
        {
            // The request uses the integer copies from the setters, not the DateTime values parsed
            // during validation.
            var qryReq = new SecuprtHisEntrustQryRequest(this.CreUser)
            {
                StartDate = this.beginDate,//开始日期
                EndDate = this.finishDate,//结束日期
                EnEntrustProp = "\0",//只查非强平委托
            };
            return await this.CreUser.Api.QuerySecuprtHisEntrust(qryReq);
        }

        /// <summary>
        /// 查询
        /// </summary>
        public AsyncCommand QueryCommand => new AsyncCommand(this.QueryFutureInternal);

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        private async Task QueryFutureInternal()
        {
            // The command delegates to the inherited OnRefresh instead of calling Refresh_Internal
            // itself.
            await this.OnRefresh();
        }

        /// <summary>
        /// 更新表格数据
        /// </summary>
        private void UpdateTableData()
        {
            //更新委托数据
            this.HisEntrustInfos = new ObservableCollection<SecuprtHisEntrustQryResponse>(this._allHisEntrustInfos);
        }
    }
}
