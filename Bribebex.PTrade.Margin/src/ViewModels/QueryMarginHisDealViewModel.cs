/*
 * Queries the user's margin-trading deal history for a date range and shows it in a bindable list.
 * Dates are kept as yyyyMMdd strings for the view, and each setter also parses its string into an
 * int field. The query path checks the dates, calls the trade API and copies the rows into a
 * buffer list. It then publishes a new collection on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 融资融券历史成交查询
    /// </summary>
    [Export("QueryMarginHisDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginHisDealViewModel : QueryPlugin
    {
        #region 成员变量
        /// <summary>
        /// Int copies of StartDate and EndDate. They are set only through the property setters and
        /// are sent in the request, so the parsed DateTimes in QueryHisDeals are used only for
        /// checking.
        /// </summary>
        int startDate = 0;
        int endDate = 0;
        /// <summary>
        /// Buffer reused across queries. It is cleared before each API call and then copied into
        /// HistoryDeals.
        /// </summary>
        private List<HisDealQryResponse> GetDeal = new List<HisDealQryResponse>();
        #endregion

        /// <summary>
        /// 查询列表
        /// </summary>
        public ObservableCollection<HisDealQryResponse> HistoryDeals
        {
            get { return GetValue<ObservableCollection<HisDealQryResponse>>(() => HistoryDeals); }
            set { SetValue(() => HistoryDeals, value); }
        }

        public string StartDate
        {
            get
            {
                return GetValue<string>(() => StartDate);
            }
            set
            {
                SetValue(() => StartDate, value);

                // TryParse writes 0 when parsing fails, so text with separators leaves startDate
                // at 0 rather than its previous value.
                int.TryParse(StartDate,out startDate);
            }
        }

        public string EndDate
        {
            get
            {
                return GetValue<string>(() => EndDate);
            }
            set
            {
                SetValue(() => EndDate, value);

                int.TryParse(EndDate, out endDate);
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryMarginHisDealViewModel()
        {
            GetDeal = new List<HisDealQryResponse>();
        }

        /// <summary>
        /// 打开
        /// </summary>
        public override void OnOpened()
        {
            // Assigning through the properties keeps the int fields in step with the default
            // range.
            this.StartDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            this.EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected override async Task Refresh()
        {
            await this.QueryHisDeals();
        }

        #region 命令
        /// <summary>
        /// 查询
        /// </summary>
        public AsyncCommand QueryCommand
        {
            get
            {
                // A fresh command is built on every get, and it runs through OnRefresh, which ends
                // in Refresh below.
                return new AsyncCommand(async () =>
                {
                    await this.OnRefresh();
                });
            }
        }
        #endregion
        #region 方法
        /// <summary>
        /// 校验日期并查询
        /// </summary>
        private async Task QueryHisDeals()
        {
            // Compares the int fields, which works because yyyyMMdd digits sort in date order.
            // This check runs before the format check, so unparsable text counts as 0 here.
            if (startDate > this.endDate)
            {
                MessageBox.Warn("开始日期最多为当前日期", "提示");
                return;
            }

            // This local hides the endDate field, which is why the line above uses this.endDate.
            DateTime endDate;
            DateTime startTime;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, DateTimeStyles.None, out endDate)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, DateTimeStyles.None, out startTime))
            {
                MessageBox.Warn("日期格式不正确", "提示");
                return;
            }

            // A value of zero or less turns the span limit off.
            int maxDateScope = SettingService.Read<int>("MAXHISDATETRADE");
            if (maxDateScope > 0)
            {
                // Days counts whole days, so with a limit of 30, a span of 31 days is rejected and
                // a span of 30 passes.
                TimeSpan ts1 = endDate.Subtract(startTime);
                if (ts1.Days > maxDateScope)
                {
                    MessageBox.Info(string.Format("相距天数不得大于{0}天", maxDateScope), "温馨提示");
                    return;
                }
            }
            // Cleared first, so on an API error the grid is emptied rather than left showing old
            // rows.
            this.GetDeal.Clear();
            Reply<HisDealQryResponse> result = await this.LoadHisDeals();
            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, "查询错误");
            }
            else
            {
                if (result.Result.Count > 0)
                {
                    List<HisDealQryResponse> HisDeal = result.Result;
                    this.GetDeal.AddRange(HisDeal);
                }
            }

            // Always runs, even after an error, and replaces the bound collection from the UI
            // thread.
            Execute.OnUIThread(() =>
            {
                HistoryDeals = new ObservableCollection<HisDealQryResponse>(this.GetDeal);
            });
        }

        /// <summary>
        /// 查询历史成交
        /// </summary>
        private async Task<Reply<HisDealQryResponse>> LoadHisDeals()
        {
            HisDealQryRequest qry = new HisDealQryRequest(this.CreUser)
            {
                StartDate = startDate,
                EndDate = endDate
            };
            return await this.CreUser.Api.QueryHisDeal(qry);
        }

        #endregion
    }
}
