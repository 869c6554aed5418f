/*
 * Exported as a non-shared plugin, this view model queries delivery orders for a date range
 * entered as yyyyMMdd text. Opening the plugin fills both dates from settings but does not query.
 * QueryCommand runs through OnRefresh to Refresh and then Query. Query checks date order, text
 * format and a configured maximum span, then calls the API and rebuilds the collection on the UI
 * thread. The date setters keep integer copies that the order check and the request use.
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
    [Export("QueryMarginDeliverViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginDeliverViewModel : QueryPlugin
    {
        public ObservableCollection<DeliveryOrderQryResponse> DeliveryOrderInfos { get => GetValue(() => DeliveryOrderInfos); set => SetValue(() => DeliveryOrderInfos, value); }

        public string StartDate
        {
            get => GetValue(() => StartDate);
            set {
                SetValue(() => StartDate, value);

                // TryParse writes 0 when parsing fails, so text such as "abc" leaves startDate at
                // 0 and the later format check rejects it.
                int.TryParse(StartDate, out startDate);
            }
        }

        public string EndDate
        {
            get => GetValue(() => EndDate);
            set
            {
                SetValue(() => EndDate, value);

                int.TryParse(EndDate, out endDate);
            }
        }



        /// <summary>
        /// Both integer copies start at 0 until a setter parses text, which first happens in
        /// OnOpened.
        /// </summary>
        int startDate = 0;

        int endDate = 0;

        public QueryMarginDeliverViewModel()
        {
            this.datas = new List<DeliveryOrderQryResponse>();
        }

        public override void OnOpened()
        {
            StartDate = SettingService.GetStartDate().ToString("yyyyMMdd");

            EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
        }

        protected override async Task Refresh()
        {
            await Query();
        }

        private async Task OnQuery()
        {
            await this.OnRefresh();
        }

        /// <summary>
        /// Each read of this property creates a new command instance.
        /// </summary>
        public AsyncCommand QueryCommand => new AsyncCommand(OnQuery);

        private async Task<Reply<DeliveryOrderQryResponse>> QueryData()
        {
            var req = new DeliveryOrderQryRequest(CreUser)
            {
                StartDate = startDate,
                EndDate = endDate,
                DeliverType = '1'
            };

            return await CreUser.Api.QueryDeliveryOrder(req);
        }

        private async Task Query()
        {
            // Comparing the integers works because yyyyMMdd values sort in calendar order.
            if (startDate > endDate)
            {
                MessageBox.Error("开始日期不能大于终止日期","提示");
                return;
            }
            // The query stops if the text does not match the journal format, even though the
            // integer check passed.
            DateTime endTime, statTime;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out endTime)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out statTime))
            {
                MessageBox.Error("日期格式不正确", "提示");
                return;
            }
            // The setting is a limit in days, and zero or a negative value turns the check off.
            // With a limit of 7, a range of 7 days passes and a range of 8 days is refused.
            var queryWeek = SettingService.Read<int>("AccountQueryWeek");
            if (queryWeek > 0)
            {
                TimeSpan ts = endTime.Subtract(statTime);
                if (ts.Days > queryWeek)
                {
                    MessageBox.Info($"查询时间范围不能超过{queryWeek}", "提示");
                    return;
                }
            }

            // The list is cleared before the call, so an error or an empty result leaves the view
            // showing no rows.
            datas.Clear();

            var resp = await QueryData();

            if (resp.HasError == true)
            {
                MessageBox.Error(resp.ErrorInfo, "提示");
            }
            else if (resp.Result.Count > 0)
            {
                datas.AddRange(resp.Result);
            }

            Execute.OnUIThread(() =>
           {
               DeliveryOrderInfos = new ObservableCollection<DeliveryOrderQryResponse>(datas);
           });
        }

        List<DeliveryOrderQryResponse> datas;
    }
}
