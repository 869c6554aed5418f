/*
 * Queries one account's historical online new-share subscription results for a date range and
 * exposes them as a collection for binding. The begin and end dates are held as yyyyMMdd text, and
 * each setter also parses the text into an integer field used by the query. A query runs when the
 * view opens, on Refresh, and through QueryCommand. DoQuery checks the account, the date order,
 * the date format and the configured maximum span. It then fills a private list and swaps in a new
 * bound collection on the UI thread.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 新股申购
    /// </summary>
    [Export("MulOnlineHisVoteResultViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulOnlineHisVoteResultViewModel : MulAccountQueryBase
    {
        /// <summary>
        /// Integer form of BeginDate; TryParse sets it to 0 when the text is not a number.
        /// </summary>
        private int _iStartDate;

        private int _iEndDate;

        /// <summary>
        /// Rows from the latest query, cleared at the start of each query and copied into
        /// HisVoteResultInfos by DoRefresh.
        /// </summary>
        private List<SecuVoteResultResponse> _allHisVoteResultInfos = new List<SecuVoteResultResponse>();

        /// <summary>
        /// 查询历史申购列表信息
        /// </summary>
        public ObservableCollection<SecuVoteResultResponse> HisVoteResultInfos
        {
            get { return GetValue(() => HisVoteResultInfos); }
            set { SetValue(() => HisVoteResultInfos, value); }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string BeginDate 
        { 
            get { return GetValue(()=>BeginDate); } 
            set 
            { 
                SetValue(() => BeginDate, value);
                _=Int32.TryParse(BeginDate, out _iStartDate);
            } 
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                _=Int32.TryParse(EndDate, out _iEndDate);
            }
        }

        /// <summary>
        /// The default dates go through the property setters, so the integer fields are filled as
        /// well.
        /// </summary>
        public MulOnlineHisVoteResultViewModel()
        {
            HisVoteResultInfos = new ObservableCollection<SecuVoteResultResponse>();
            //初始化查询时间
            BeginDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
        }

        protected override void InitAccountInfo()
        {}

        /// <summary>
        /// An argument that is not a MulAccountInfo becomes null through the as cast, and DoQuery
        /// then returns early. The list is emptied so rows from the previous account are not shown.
        /// </summary>
        public override void UpdateParam(object param)
        {
            if (param != null)
            {
                CurrAccountInfo = param as MulAccountInfo;
            }
            else
            {
                CurrAccountInfo = null;
            }

            HisVoteResultInfos = new ObservableCollection<SecuVoteResultResponse>();
        }

        public override async void OnOpened()
        {
            await DoQuery();
        }

        protected override async Task Refresh()
        {
            await DoQuery();
        }

        private async Task OnQuery()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 查询
        /// </summary>
        public AsyncCommand QueryCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new AsyncCommand(OnQuery);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private async Task DoQuery()
        {
            if(CurrAccountInfo == null)
            {
                return;
            }
            // With yyyyMMdd integers, numeric order matches date order. Non-numeric text parses as
            // 0 and passes this check, but the format check below still catches it.
            if(_iStartDate > _iEndDate)
            {
                MessageBox.Warn("查询开始日期不能大于结束日期！", "警告");
                return;
            }

            //检验起始日期 不能超过config配置的天数
            DateTime endTime, beginTime;
            if (!DateTime.TryParseExact(this.EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out endTime)
                || !DateTime.TryParseExact(this.BeginDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out beginTime))
            {
                MessageBox.Warn("日期格式不正确", "警告");
                return;
            }
            // A setting greater than 0 caps the span in whole days. For example, with a cap of 30,
            // dates 31 days apart are rejected and dates 30 days apart are accepted. A value of 0
            // or less disables the check.
            int kinds = SettingService.Read<int>("SecuHisStartDate");
            if(kinds > 0)
            {
                TimeSpan ts =  endTime.Subtract(beginTime);
                if(ts.Days > kinds)
                {
                    MessageBox.Info (string.Format("查询时间：开始日期与结束日期相差不能大于{0}天！",kinds),"提示");
                    return;
                }
            }

            // Because the list is cleared before the request, a failed query leaves it empty, and
            // DoRefresh below then empties the displayed list.
            _allHisVoteResultInfos.Clear();
            Reply<SecuVoteResultResponse> result = await QueryHisVoteResult();
            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, "新股持仓");
            }
            else
            {
                if (result.Result.Count > 0)
                {
                    List<SecuVoteResultResponse> hisVoteResultRequest = result.Result;
                    _allHisVoteResultInfos.AddRange(hisVoteResultRequest);
                }
            }

            Execute.OnUIThread(DoRefresh);
        }

        /// <summary>
        /// 查询新股历史申购记录
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<SecuVoteResultResponse>> QueryHisVoteResult()
        {
            // The request takes the integer date fields, not the DateTime values parsed above.
            SecuHisVoteResultRequest hisVoteResultRequest = new SecuHisVoteResultRequest(CurrAccountInfo.SecuUser)
            {
                BeginDate = _iStartDate,
                EndDate = _iEndDate
            };
            return await CurrAccountInfo.SecuUser.Api.QueryHisOnlineVoteResult(hisVoteResultRequest);
        }

        private void DoRefresh()
        {
            // A new collection is assigned instead of editing the old one, so the property setter
            // notifies the view.
            HisVoteResultInfos = new ObservableCollection<SecuVoteResultResponse>(_allHisVoteResultInfos);
        }
    }
}
