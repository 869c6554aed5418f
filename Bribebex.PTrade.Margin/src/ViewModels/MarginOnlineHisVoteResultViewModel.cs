using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// Exported as a NonShared part, so every import of this plugin gets its own instance with its
    /// own dates and results.
    /// </summary>
    [Export("MarginOnlineHisVoteResultViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginOnlineHisVoteResultViewModel : QueryPlugin
    {
        /// <summary>
        /// Integer copies of the yyyyMMdd texts, updated by the property setters; as numbers they
        /// compare in calendar order, which the begin-after-end check relies on.
        /// </summary>
        int beginDate;
        int endDate;
        public ObservableCollection<SecuVoteResultResponse> HisVoteResultInfos
        {
            get { return GetValue(() => HisVoteResultInfos); }
            set { SetValue(() => HisVoteResultInfos, value); }
        }

        public string BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set
            {
                SetValue(() => BeginDate, value);
                // The text is stored before parsing; text that is not a number sets the field to 0
                // instead of keeping the old value.
                int.TryParse(BeginDate, out beginDate);
            }
        }

        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                int.TryParse(EndDate, out endDate);
            }
        }

        /// <summary>
        /// Backing list for the last query's rows; it is cleared at the start of each query that
        /// passes validation.
        /// </summary>
        readonly List<SecuVoteResultResponse> allVoteInfos;
        public MarginOnlineHisVoteResultViewModel()
        {
            allVoteInfos = new List<SecuVoteResultResponse>();
            HisVoteResultInfos = new ObservableCollection<SecuVoteResultResponse>();
        }

        public override async void OnOpened()
        {
            // The dates are set before querying because the query reads both the text properties
            // and their integer copies.
            BeginDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");

            await QueryLastQuery();
        }

        protected override async Task Refresh()
        {
            await QueryLastQuery();
        }

        public AsyncCommand QueryCommand
        {
            get
            {
                // A new command wrapping the inherited OnRefresh is built on every get.
                return new AsyncCommand(OnRefresh);
            }
        }

        private async Task QueryLastQuery()
        {
            // A failed integer parse leaves 0, which passes this check; the exact-format parse
            // below then rejects that text.
            if (beginDate > endDate)
            {
                MessageBox.Warn("开始日期必须小于等于结束日期", "查询");
                return;
            }

            // beginDt holds the end date and endDt the start date, so the subtraction below gives
            // end minus start. The query stops if either text is not exactly yyyyMMdd.
            DateTime beginDt, endDt;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, DateTimeStyles.None, out beginDt)
                || !DateTime.TryParseExact(BeginDate, "yyyyMMdd", null, DateTimeStyles.None, out endDt))
            {
                MessageBox.Warn("日期格式不正确", "查询");
                return;
            }
            var maxCntPerQuery = SettingService.Read<int>("MaximumQueryCountPerTime");
            // The span check runs only when the setting is positive; ts.Days counts whole days, so
            // with a limit of 30 a 30-day span passes and a 31-day span is refused.
            if(maxCntPerQuery > 0)
            {
                var ts = beginDt.Subtract(endDt);
                if(ts.Days > maxCntPerQuery)
                {
                    MessageBox.Info( string.Format("一次查询最长支持{0}天", maxCntPerQuery), "查询");
                    return;
                }
            }

            // Clearing before the call means an error reply ends with an empty grid.
            allVoteInfos.Clear();
            var response = await QueryVoteResult();
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "数据");
            }
            else if(response.Result.Count > 0)
            {
                var rst = response.Result;
                allVoteInfos.AddRange(rst);
            }
            // The whole collection is replaced on the UI thread, so the bound view updates through
            // the property setter.
            Execute.OnUIThread(() => HisVoteResultInfos = new ObservableCollection<SecuVoteResultResponse>(allVoteInfos));
        }

        async Task<Reply<SecuVoteResultResponse>> QueryVoteResult()
        {
            // The request is built from the integer fields, which mirror the text that passed
            // validation.
            var req = new SecuHisVoteResultRequest(CreUser)
            {
                BeginDate = beginDate,
                EndDate = endDate
            };
            return await CreUser.Api.QueryHisOnlineVoteResult(req);
        }
    }
}
