/*
 * Query plugin view model, exported through MEF as a non-shared part, that fetches historical
 * capital-flow records for a date range and publishes them for binding. OnOpened fills StartDate
 * and EndDate from settings using the format resource, and each setter also parses its text into
 * an int field for the request. Refresh and QueryCommand both run OnRefresh, which checks the
 * range, clears the buffer list, awaits the API reply, fills the buffer on success and then swaps
 * the bound collection on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 历史资金流水查询实体
    /// </summary>
    [Export("QueryMarginHisCapitalFlowViewModel", typeof(IPlugin)),PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginHisCapitalFlowViewModel : QueryPlugin
    {
        /// <summary>
        /// Parsed from StartDate by its setter; TryParse leaves 0 when the text is not an integer,
        /// and that 0 then takes part in the range check and the request.
        /// </summary>
        private int _queryDateStart;

        private int _queryDateEnd;

        /// <summary>
        /// 历史资金流水列表
        /// </summary>
        public ObservableCollection<HisCapitalFlowQryResponse> HistoryCapitalFlows
        {
            get { return GetValue(() => HistoryCapitalFlows); }
            set { SetValue(() => HistoryCapitalFlows, value); }
        }

        /// <summary>
        /// Reused buffer between the API reply and the bound collection; it is never bound
        /// directly.
        /// </summary>
        private List<HisCapitalFlowQryResponse> _list;

        public string StartDate
        {
            get
            {
                return GetValue(() => StartDate);
            }
            set
            {
                SetValue(() => StartDate, value);
                Int32.TryParse(StartDate, out _queryDateStart);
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
                Int32.TryParse(EndDate, out _queryDateEnd);
            }
        }

        /// <summary>
        /// 初始化实例构造函数
        /// </summary>
        public QueryMarginHisCapitalFlowViewModel()
        {
            _list = new List<HisCapitalFlowQryResponse>();
        }

        /// <summary>
        /// 首次加载数据
        /// </summary>
        public override void OnOpened()
        {
            this.StartDate = SettingService.GetStartDate().ToString(StringResources.Get(7664));
            this.EndDate = SettingService.GetEndDate().ToString(StringResources.Get(7664));
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        protected override async Task Refresh()
        {
            await OnRefresh();
        }


        private async Task OnRefresh()
        {
            // Compares the parsed integers, not the dates, so a failed parse counts as 0 here.
            if (_queryDateStart > _queryDateEnd)
            {
                MessageBox.Warn(StringResources.Get(13360), StringResources.Get(13110));
                return;
            }

            // ParseExact throws when the text does not match the format resource.
            var fend = DateTime.ParseExact(EndDate, StringResources.Get(7664), null);
            var fbegin = DateTime.ParseExact(StartDate, StringResources.Get(7664), null);
            var fmax = SettingService.Read<int>("CfgHisCapitalFlow");
            // A setting of zero or less turns the span limit off; with 30, a 31-day span shows the
            // message and stops.
            if (fmax > 0)
            {
                var fspan = fend.Subtract(fbegin);
                if (fspan.Days > fmax)
                {
                    MessageBox.Info(String.Format(StringResources.Get(13418), fmax), StringResources.Get(9404));
                    return;
                }
            }

            // Cleared before querying, so after an error the UI thread still publishes an empty
            // list and the old rows vanish.
            _list.Clear();
            var reply = await this.QueryHisCapitalFlow();
            if (reply.HasError)
                MessageBox.Error(reply.ErrorInfo, StringResources.Get(8428));
            else if (reply.Result.Count > 0)
                _list.AddRange(reply.Result);
            Execute.OnUIThread(SaveHistoryCapitalFlow);
        }

        private async Task<Reply<HisCapitalFlowQryResponse>> QueryHisCapitalFlow()
        {
            //构建请求并丰富字段  
            var querySwapLog = new HisCapitalFlowQryRequest(CreUser)
            {
                MoneyType = StringResources.Get(15400),
                BeginDate = _queryDateStart,
                EndDate = _queryDateEnd
            };
            var reply = await this.CreUser.Api.QueryHisCapitalFlow(querySwapLog);
            return reply;
        }

        /// <summary>
        ///   查询命令
        /// </summary>
        public AsyncCommand QueryCommand
        {
            // Each read builds a new command that wraps the same OnRefresh.
            get { return new AsyncCommand(async () => await OnRefresh()); }
        }

        private void SaveHistoryCapitalFlow()
        {
            // The constructor copies the items, so a later Clear of the buffer leaves the bound
            // collection intact.
            this.HistoryCapitalFlows = new ObservableCollection<HisCapitalFlowQryResponse>(_list);
        }
    }
}
