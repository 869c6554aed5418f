/*
 * Queries a margin account's historical debt changes over a date range and shows them as a
 * bindable list. The begin and end dates are bound as yyyyMMdd strings, and each setter also
 * parses its string into an int field. Query checks the range order, the date format and an
 * optional span limit. It then sends the int dates through CreUser.Api and copies the reply into a
 * fresh ObservableCollection. OnOpened seeds the default dates, QueryCommand calls the base
 * OnRefresh, and Refresh awaits Query.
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
    /// 历史负债变动查询
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMarginHisDebtsChangeViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))] 
    public class QueryMarginHisDebtsChangeViewModel : QueryPlugin
    {
        /// <summary>
        /// 开始时间int值
        /// </summary>
        private int _beginIntDate;

        /// <summary>
        /// 结束时间int值
        /// </summary>
        private int _endIntDate;

        /// <summary>
        /// Buffer reused across queries: it is cleared before each request and then copied, so the
        /// view never holds this list itself.
        /// </summary>
        private List<MarginDebtsChangeHisQryResponse> _dataSource;

        /// <summary>
        /// 历史负债变动
        /// </summary>
        public ObservableCollection<Bribebex.TradeApi.MarginDebtsChangeHisQryResponse> HisDebtsChangeInfos
        {
            get { return GetValue(() => HisDebtsChangeInfos); }
            set { SetValue(() => HisDebtsChangeInfos, value); }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate
        {
            get
            { return GetValue(() => BeginDate); }

            set
            {
                SetValue(() => BeginDate, value);
                // When the text is not an integer, TryParse writes 0 into the field, so the range
                // check below compares against 0.
                int.TryParse(BeginDate, out _beginIntDate);
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate
        {
            get
            { return GetValue(() => EndDate); }

            set
            {
                SetValue(() => EndDate, value);
                int.TryParse(EndDate, out _endIntDate);
            }
        }

        public QueryMarginHisDebtsChangeViewModel()
        {
            _dataSource = new List<MarginDebtsChangeHisQryResponse>();
        }

        public override void OnOpened()
        {
            // Formatting as yyyyMMdd makes the int fields sortable numbers such as 20240131, in
            // the same format that Query parses exactly.
            BeginDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
        }

        protected override async Task Refresh()
        {
            await Query();
        }

        /// <summary>
        /// 查询
        /// </summary>
        public AsyncCommand QueryCommand
        {
            get
            {
                // Each read of the property builds a new command.
                return new AsyncCommand(async () => await OnRefresh());
            }
        }

        private async Task Query()
        {
            // yyyyMMdd integers sort in calendar order, so 20240201 > 20240131 correctly flags a
            // reversed range.
            if (_beginIntDate > _endIntDate)
            {
                MessageBox.Warn("起始时间不能大于结束时间!", "温馨提示");
                return;
            }

            // The query stops if either date string is not exactly eight digits in yyyyMMdd
            // form, for example "20240131".
            DateTime endDate, beginDate;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out endDate)
                || !DateTime.TryParseExact(BeginDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out beginDate))
            {
                MessageBox.Warn("日期格式不正确", "温馨提示");
                return;
            }

            // The span check applies only when the setting is positive. For example, with a limit
            // of 30, the range 20240101 to 20240201 gives ts.Days 31 and is rejected.
            int days = SettingService.Read<int>("MAXQUERYDAYS");
            if (days > 0)
            {
                TimeSpan ts = endDate.Subtract(beginDate);
                if (ts.Days > days)
                {
                    MessageBox.Info(string.Format("时间跨度不能大于{0}天", days), "提示");
                    return;
                }
            }
            _dataSource.Clear();
            var response = await QueryData();

            // On an error the buffer stays empty after the clear, so the displayed list is emptied
            // as well.
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "查询错误!");
            }
            else if (response.Result.Count > 0)
            {
                var his = response.Result;
                _dataSource.AddRange(his);
            }

            // A new collection is assigned on the UI thread, so an error or empty reply shows an
            // empty list.
            Execute.OnUIThread(() => { HisDebtsChangeInfos = new ObservableCollection<MarginDebtsChangeHisQryResponse>(_dataSource); });
        }

        /// <summary>
        /// 查询历史负债变动信息
        /// </summary>
        private async Task<Reply<MarginDebtsChangeHisQryResponse>> QueryData()
        {
            // The request uses the int dates parsed in the setters, not the DateTime values
            // checked above.
            var req = new MarginDebtsChangeHisQryRequest(this.CreUser)
            {
                BeginDate = _beginIntDate,
                EndDate = _endIntDate
            };

            return await this.CreUser.Api.QueryMarginHisDebtsChange(req);
        }

    }
}
