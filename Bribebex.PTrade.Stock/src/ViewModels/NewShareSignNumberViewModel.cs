/*
 * View model that queries historical new-share purchase allotment records for a date range and
 * shows them in a bound list. Opening the view fills in a default range. The command calls the
 * base OnRefresh, and the overridden Refresh runs the query. The query validates the dates, checks
 * the configured day limit and calls the user's trade API. It then replaces the bound collection
 * on the UI thread. The string date properties keep private int copies in step; the order check
 * and the request use those ints.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 查询新股顺位
    /// </summary>
    [Export("NewShareSignNumberViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewShareSignNumberViewModel : QueryPlugin
    {
        
        #region 公有字段
        /// <summary>
        /// 申购配号数据
        /// </summary>
        public ObservableCollection<HisPurchaseMatchQryResponse> PurchaseMatchInfos
        {
            get { return GetValue(() => PurchaseMatchInfos); }
            set { SetValue(() => PurchaseMatchInfos, value); }
        }

       
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate
        {
            get
            {
                return GetValue(() => StartDate);
            }
            set
            {
                SetValue(() => StartDate, value);
                // Keeps the int copy in step with the text. If the text is not a whole number,
                // TryParse sets startDate to 0 rather than keeping the old value.
                int.TryParse(StartDate, out startDate);
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate
        {
            get
            {
                return GetValue(() => EndDate);
            }
            set
            {
                SetValue(() => EndDate, value);
                // Same as for StartDate: text that does not parse leaves endDate at 0.
                int.TryParse(EndDate, out endDate);
            }
        }
        #endregion

        #region 私有字段
        private int startDate;
        private int endDate;
        /// <summary>
        /// 用于接受申购配号查询的数据，添加到Observable
        /// </summary>
        private List<HisPurchaseMatchQryResponse> purchaseMatchBuffer;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public NewShareSignNumberViewModel()
        {
            purchaseMatchBuffer = new List<HisPurchaseMatchQryResponse>();
        }
        #endregion

        #region 视图打开时的操作

        /// <summary>
        /// 首次打开视图时
        /// </summary>
        public override void OnOpened()
        {
            DateTime time = DateTime.Now;
            // The default range runs from eight days ago to yesterday, so sTime and eTime are
            // seven days apart.
            time = time.AddDays(-8);
            StartDate = time.ToString("yyyyMMdd");
            time = DateTime.Now;
            time = time.AddDays(-1);
            EndDate = time.ToString("yyyyMMdd");
        }

        /// <summary>
        /// 刷新时
        /// </summary>
        protected override async Task Refresh()
        {
            await QryPurchaseMatch();
        }
        #endregion

        #region 命令
        /// <summary>
        /// 查询申购配号
        /// </summary>
        public AsyncCommand QueryPurchaseMatchCommand
        {
            get
            {
                // Each read of the property builds a new command object.
                return new AsyncCommand(async () =>
                {
                    await OnRefresh();
                });
            }
        }
        
        #endregion

        #region 方法和操作
        /// <summary>
        ///  查询申购配号
        /// </summary>
        async Task QryPurchaseMatch()
        {
            // yyyyMMdd integers sort in calendar order, so comparing the ints compares the dates.
            // If the end text did not parse, endDate is 0, and this warning appears before the
            // format check below.
            if (startDate > endDate)
            {
                MessageBox.Warn("开始日年不能大于结束日期", "输入错误");
                return;
            }

            // The query stops unless the text is exactly in yyyyMMdd form.
            DateTime eTime, sTime;
            if (!DateTime.TryParseExact(this.EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out eTime)
                || !DateTime.TryParseExact(this.StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out sTime))
            {
                MessageBox.Warn("日期格式不正确", "输入错误");
                return;
            }

            // A value of zero or less skips the range limit entirely.
            int days = SettingService.Read<int>("MAXQUERYDAYS");
            if (days > 0)
            {
                TimeSpan ts = eTime.Subtract(sTime);
                // TimeSpan.Days counts whole days, so the default seven-day range passes whenever
                // the limit is at least 7.
                if (ts.Days > days)
                {
                    MessageBox.Info(string.Format("您输入的时间范围查询将造成显示记录数过多，从而严重影响显示性能，\r\n" +
                                                    "因此请将时间范围缩小在【{0}】天内。", days), "提示");
                    return;
                }
            }

            // The buffer is emptied first, so after an error reply the view is still reset to an
            // empty list below.
            purchaseMatchBuffer.Clear();
            var reply = await RefreshQryPurchaseMatch();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
            else
            {
                if (reply.Result.Count > 0)
                {
                    List<HisPurchaseMatchQryResponse> temp = reply.Result;
                    purchaseMatchBuffer.AddRange(temp);
                }
            }

            // The bound list is replaced with a fresh collection on the UI thread, whether the
            // query succeeded or failed.
            Execute.OnUIThread(() =>
            {
                PurchaseMatchInfos = new ObservableCollection<HisPurchaseMatchQryResponse>(purchaseMatchBuffer);
            });
        }
        /// <summary>
        /// 查询申购配号
        /// </summary>
        async Task<Reply<HisPurchaseMatchQryResponse>> RefreshQryPurchaseMatch()
        {
            // The request takes the parsed int dates, not the text properties.
            var request = new HisPurchaseMatchQryRequest(SecuUser) { StartDate = this.startDate, EndDate = this.endDate };
            var rsp = await SecuUser.Api.QueryHisPurchaseMatch(request);
            return rsp;
        }

        #endregion
        
    }
}
