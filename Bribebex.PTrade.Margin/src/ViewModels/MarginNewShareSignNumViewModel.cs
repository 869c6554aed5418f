/*
 * Lets the user query historical purchase-match records over a date range and shows them in a
 * bindable collection. Opening the view fills a default range from eight days ago to yesterday,
 * and both refresh and the query command run the same query. Each date is kept twice: as yyyyMMdd
 * text for binding and as an integer mirror used for ordering and for the request. The query
 * validates the range, calls the user's trading API, and replaces the displayed collection on the
 * UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [Export("MarginNewShareSignNumViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginNewShareSignNumViewModel : QueryPlugin
    {
        public ObservableCollection<HisPurchaseMatchQryResponse> PurchaseMatchInfos
        {
            get { return GetValue(() => PurchaseMatchInfos); }
            set { SetValue(() => PurchaseMatchInfos, value); }
        }

        /// <summary>
        /// Integer mirror of StartDate; int.TryParse leaves it 0 when the text is not a number, and
        /// for eight-digit yyyyMMdd text integer order matches calendar order.
        /// </summary>
        private int _StartDate;
        public string StartDate
        {
            get { return GetValue(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);
                int.TryParse(StartDate, out _StartDate);
            }
        }

        private int _EndDate;
        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                int.TryParse(EndDate, out _EndDate);
            }
        }

        private List<HisPurchaseMatchQryResponse> _List;
        public MarginNewShareSignNumViewModel()
        {
            _List = new List<HisPurchaseMatchQryResponse>();
        }

        public override void OnOpened()
        {
            DateTime now = DateTime.Now;
            // Start is eight days back and end is one day back, so the default range spans seven
            // days and never includes today.
            now = now.AddDays(-8);
            StartDate = now.ToString("yyyyMMdd");
            now = DateTime.Now;
            now = now.AddDays(-1);
            EndDate = now.ToString("yyyyMMdd");
        }

        protected override async Task Refresh()
        {
            await QueryPurchaseMatch();
        }

        public AsyncCommand QueryPurchaseMatchCommand
        {
            get
            {
                // A new command is built on every read of the property.
                return new AsyncCommand(async () => await OnRefresh());
            }
        }

        private async Task QueryPurchaseMatch()
        {
            // This compares the integer mirrors before the format check, so an unparsable end date
            // (mirror 0) hits this warning first.
            if (_StartDate > _EndDate)
            {
                MessageBox.Warn("开始日期不能大于结束日期", "提示");
                return;
            }

            DateTime dE1;
            DateTime dT2;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, DateTimeStyles.None, out dE1)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, DateTimeStyles.None, out dT2))
            {
                MessageBox.Warn("日期格式不正确", "提示");
                return;
            }
            // A limit of zero or less turns the span check off; with a limit of 30, a 31-day span
            // is rejected and a 30-day span passes.
            int enableDays = SettingService.Read<int>("MAXQUERYDAYS");
            if (enableDays > 0)
            {
                TimeSpan timeSpan = dE1.Subtract(dT2);
                if (timeSpan.Days > enableDays)
                {
                    MessageBox.Info(string.Format("查询时间范围超出[{0}]天，请缩小查询范围。", enableDays), "查询警告");
                    return;
                }
            }

            // The list is cleared before the call, so a failed query still replaces the grid with
            // an empty collection.
            _List.Clear(); Reply<HisPurchaseMatchQryResponse> repM = await GetHisPurchaseMatchs();
            if (repM.HasError)
            {
                MessageBox.Error(repM.ErrorInfo, "查询失败");
            }
            else
            {
                if (repM.Result.Count > 0)
                {
                    _List.AddRange(repM.Result);
                }
            }

            // A new collection is assigned rather than the old one changed, and this is marshalled
            // to the UI thread.
            Execute.OnUIThread(() => PurchaseMatchInfos = new ObservableCollection<HisPurchaseMatchQryResponse>(_List));
        }

        private async Task<Reply<HisPurchaseMatchQryResponse>> GetHisPurchaseMatchs()
        {
            // The request takes the integer mirrors, not the text properties.
            HisPurchaseMatchQryRequest req = new HisPurchaseMatchQryRequest(CreUser)
            {
                 StartDate = _StartDate,
                 EndDate = _EndDate
            };

            return await CreUser.Api.QueryHisPurchaseMatch(req);
        }
    }
}
