/*
 * Queries a futures account's historical deals over a date range and shows them as a table. The
 * date texts are kept as strings for binding, and each setter also parses its text into an integer
 * field that feeds the request. OnOpened fills both dates from the settings service and runs
 * Refresh. Refresh checks order, format and the allowed span before calling the company service
 * and replacing the table.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Futures.ViewModels
{
    /// <summary>
    /// 查询历史成交
    /// </summary>
    [Export("QueryFutuHisDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [NeedUser(UserType = Bribebex.PBOXFAST.Infrastructure.UserType.Futu)]
    public class QueryFutuHisDealViewModel : QueryPlugin
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        private int _beginDate = 0;
        /// <summary>
        /// 结束日期
        /// </summary>
        private int _endDate = 0;

        /// <summary>
        /// 历史成交表格
        /// </summary>
        public ObservableCollection<FutuQryHisDealResponse> HisDealInfos
        {
            get { return GetValue<ObservableCollection<FutuQryHisDealResponse>>(() => HisDealInfos); }
            set { SetValue(() => HisDealInfos, value); }
        }

        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate
        {
            get { return GetValue<string>(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);
                // TryParse writes 0 into _beginDate when the text is not a whole number, so the
                // field always matches the last text set.
                Int32.TryParse(StartDate, out _beginDate);
            }
        }
        /// <summary>
        /// 截至日期
        /// </summary>
        public string EndDate
        {
            get { return GetValue<string>(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                Int32.TryParse(EndDate, out _endDate);
            }
        }

        public QueryFutuHisDealViewModel()
            : base()
        {
            this.HisDealInfos = new ObservableCollection<FutuQryHisDealResponse>();
        }

        /// <summary>
        /// 视图打开时，自动查询历史成交数据
        /// </summary>
        public override async void OnOpened()
        {
            // Setting the properties rather than the fields runs the setters, so the integer
            // copies are ready before Refresh reads them.
            this.StartDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            this.EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
            await Refresh();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        protected override async Task Refresh()
        {
            // yyyyMMdd numbers sort like their dates, so a plain integer compare checks the order.
            // A non-numeric end text leaves _endDate at 0, which stops the query here.
            if (_beginDate > _endDate)
            {
                MessageBox.Warn("选定的结束日期不能早于开始日期", "校验失败");
                return;
            }
            // The query stops if the text is not an exact yyyyMMdd date.
            DateTime end, start;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out end)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out start))
            {
                MessageBox.Warn("日期格式不正确", "校验失败");
                return;
            }
            // A QryDays of zero or less turns off the span limit. sp.Days counts whole days, so a
            // start on the 1st and an end on the 31st of one month give 30, which passes when
            // QryDays is 30.
            int QryDays = SettingService.Read<int>("QryDays");
            if (QryDays > 0)
            {
                TimeSpan sp = end.Subtract(start);
                if (sp.Days > QryDays)
                {
                    MessageBox.Info(string.Format("选定的开始日期和结束日期应该在{0}日之间", QryDays), "提示");
                    return;
                }
            }
            var request = new FutuQryHisDealRequest(this.FutuUser);
            request.BeginDate = _beginDate;
            request.EndDate = _endDate;
            // The query goes to the company resolved for FutuUser, with SecuUser passed alongside
            // the request.
            var reply = await CompanyService.Instance.GetCompany(FutuUser).QueryFutuHisDeal(request, SecuUser);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
            // After any error message, reply.Result still becomes the table, wrapped in a new
            // collection on the UI thread.
            Execute.OnUIThread(() =>
            {
                this.HisDealInfos = new ObservableCollection<FutuQryHisDealResponse>(reply.Result);
            });
        }

    }
}
