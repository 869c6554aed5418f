/*
 * Queries historical subscription allotment numbers for a list of accounts and exposes the merged
 * rows for display. The start and end date strings are mirrored into integer fields that go into
 * each request. A query first checks date order, exact yyyyMMdd format and an optional span limit
 * from settings, then asks each account in turn and tags every row with that account. Results
 * collect in a shared buffer that is copied into a fresh bound collection on the UI thread.
 * Assigning AccountInfos, Refresh and the command all start the same query.
 */
using TORREBEX.Log;
using TORREBEX.WPF.WebBrowser;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MulAccountSignNumberViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountSignNumberViewModel : QueryPlugin
    {
        #region 字段

        /// <summary>
        /// Integer mirrors of StartDate and EndDate; a failed parse leaves them at 0.
        /// </summary>
        private int StartDate1 = 0;
        private int EndDate1 = 0;

        #endregion

        #region 属性

        public List<MulAccountInfo> AccountInfos
        {
            get { return GetValue<List<MulAccountInfo>>(() => AccountInfos); }
            set
            {
                // GetMyAttentionAccInfo is passed to SetValue along with the new list, and that
                // handler runs a full query.
                SetValue(() => AccountInfos, value, GetMyAttentionAccInfo);
            }
        }

        /// <summary>
        /// 申购配号数据
        /// </summary>
        public ObservableCollection<HisPurchaseMatchQryResponse> PurchaseMatchInfos
        {
            get { return GetValue<ObservableCollection<HisPurchaseMatchQryResponse>>(() => PurchaseMatchInfos); }
            set { SetValue(() => PurchaseMatchInfos, value); }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate
        {
            get { return GetValue<string>(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);               
                // yyyyMMdd text parses to an eight-digit number whose numeric order matches date
                // order, which the order check in QueryHisPurchaseMatch relies on.
                int.TryParse(StartDate, out StartDate1);
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate
        {
            get { return GetValue<string>(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                int.TryParse(EndDate, out EndDate1);
            }
        }

        /// <summary>
        /// Buffer that the query loop fills and GUIExport copies from, so rows from every account
        /// show up together.
        /// </summary>
        List<HisPurchaseMatchQryResponse> OldMatchInfo;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MulAccountSignNumberViewModel()
            : base()
        {
            OldMatchInfo = new List<HisPurchaseMatchQryResponse>();
            // Defaults to the window from eight days ago to yesterday, a 7-day span, so a span
            // limit of 5 would reject the first query.
            var start = DateTime.Now;
            start = start.AddDays(-8);
            StartDate = start.ToString("yyyyMMdd");
            start = DateTime.Now;
            start = start.AddDays(-1);
            EndDate = start.ToString("yyyyMMdd");
        }

        #endregion

        #region 公共方法
        protected async override Task Refresh()
        {
             await QueryHisPurchaseMatch();
        }  

        #endregion
        #region 公共命令

        /// <summary>
        /// 查询申购配号命令
        /// </summary>
        public AsyncCommand QueryPurchaseMatchCommand
        {
            get
            {
                return new AsyncCommand(QueryHisPurchaseMatch);
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 查询售出配号列表
        /// </summary>
        /// <returns></returns>
        private async Task QueryHisPurchaseMatch()
        {
            // Compares the integer mirrors, so text that failed to parse counts as 0 here.
            if (StartDate1 > EndDate1)
            {
                MessageBox.Warn("开始日期要小于结束日期!", "注意"); return;
            }
            // The query stops if either string is not exactly yyyyMMdd, even when the numeric
            // check above passed.
            DateTime endTime, startTime;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out endTime)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out startTime))
            {
                MessageBox.Warn("日期格式不正确", "注意");
                return;
            }
            // Example: with a limit of 5, a start eight days before the end gives a span of 8,
            // which is over 5, so the query stops with a notice; a limit of 0 or less turns the
            // check off.
            int timelimit = SettingService.Read<int>("chaxunshichang");
            //配置大于0生效
            if (timelimit > 0)
            {
                //如果 (结束日期-开始日期)的天数 大于 限定输入的天数则 提示出来
                if (endTime.Subtract(startTime).Days > timelimit)
                {
                    MessageBox.Info(string.Format("注意：查询跨度设置为{0}天。",timelimit), "提示");
                    return;
                }
            }
            if (AccountInfos == null)
            {
                return;
            }
            IsIdle = false;
            // Cleared first so a new query does not add to rows left from the last one.
            OldMatchInfo.Clear();
            foreach (var item in AccountInfos)
            {
                // Accounts are queried one after another; an error from one is reported and the
                // loop still goes on to the rest.
                var reply = await QueryHisPurchaseMatch(item.SecuUser);

                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "查询售出配号错误");                       
                }
                else
                {
                    if (reply.Result.Count > 0)
                    {
                        // Sets FundAccount on each returned row to the account it was queried for,
                        // so rows can be told apart after merging.
                        reply.Result.ForEach(e => e.FundAccount = item.Account);
                        OldMatchInfo.AddRange(reply.Result);
                    }
                }
            }

            // The list is replaced as a whole on the UI thread, so bindings see a single change.
            Execute.OnUIThread(GUIExport);

            IsIdle = true;
        }

        /// <summary>
        /// 查询售出配号列表
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private async Task<Reply<HisPurchaseMatchQryResponse>> QueryHisPurchaseMatch(SecuUser user)
        {
            // The request takes the integer mirrors, not the date strings.
            var request = new HisPurchaseMatchQryRequest(user)
            {
                StartDate = this.StartDate1,
                EndDate = this.EndDate1
            };
            return await user.Api.QueryHisPurchaseMatch(request);
        }

        /// <summary>
        /// 查找我关注的账户的信息
        /// </summary>
        private async void GetMyAttentionAccInfo()
        {
            // Fire-and-forget: the property setter that triggers this does not wait for the query
            // to finish.
            await QueryHisPurchaseMatch();
        }
        /// <summary>
        /// GUI显示
        /// </summary>
        private void GUIExport()
        {
            PurchaseMatchInfos = new ObservableCollection<HisPurchaseMatchQryResponse>(OldMatchInfo);
        }

        #endregion
    }
}
