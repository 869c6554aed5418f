/*
 * Drives a query screen that fetches historical lucky-match records between a start and end date
 * typed as yyyyMMdd strings. Each date setter also parses the text into an integer field, and the
 * integers are what is sent in the request. A query checks the range and an optional day limit
 * from settings, then fills in any missing stock account or name for each record with further
 * awaited calls. Results are gathered in a private list and then handed to the bound collection on
 * the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Stock.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared), Export("NewShareGetQueryViewModel", typeof(IPlugin))]
    public class NewShareGetQueryViewModel : QueryPlugin
    {
        public ObservableCollection<HisLuckyInfoQryResponse> LuckyMatchInfos
        {
            get { return GetValue(() => LuckyMatchInfos); }
            set { SetValue(() => LuckyMatchInfos, value); }
        }

        public string StartDate
        {
            get { return GetValue(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);
                // On a failed parse TryParse leaves the field at 0, so bad text slips past the
                // order check and is caught later by the exact-format check.
                int.TryParse(StartDate, out _beginDate);
            }
        }

        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                int.TryParse(EndDate, out _endDate);
            }
        }

        private int _beginDate;
        private int _endDate;
        private Global _globalConfig;
        /// <summary>
        /// Working buffer that is filled while the query runs; the bound collection is only
        /// replaced once the list is complete.
        /// </summary>
        private List<HisLuckyInfoQryResponse> _luckyMatchInfos;

        public NewShareGetQueryViewModel()
        {
            _luckyMatchInfos = new List<HisLuckyInfoQryResponse>();
        }

        public override async void OnOpened()
        {
            _globalConfig = (Global)IoC.Get<IGlobal>();
            // The defaults are eight days ago and yesterday, a span of 7 days, so they pass any
            // QueryDaysLimit of 7 or more.
            StartDate = DateTime.Now.AddDays(-8).ToString("yyyyMMdd");
            EndDate = DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
            // Opening the screen only triggers an automatic query for this node type; other users
            // must run the query command.
            if (SecuUser.NodeType == NodeType.TYPE_ZBQD)
            {
                await OnRefresh();
            }
        }

        protected override async Task Refresh()
        {
            await QueryLuckyMatch();
        }

        /// <summary>
        /// Each read of this property builds a new command object.
        /// </summary>
        public AsyncCommand QueryLuckyMatchCommand => new AsyncCommand(OnQueryLuckyMatch);

        private async Task OnQueryLuckyMatch()
        {
            await OnRefresh();
        }

        private async Task QueryLuckyMatch()
        {
            // Fixed-width yyyyMMdd integers sort in calendar order, so a plain integer compare
            // catches a reversed range.
            if (_beginDate > _endDate)
            {
                MessageBox.Warn("开始日期不能大于结束日期");
                return;
            }

            DateTime endTime, startTime;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out endTime)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out startTime))
            {
                MessageBox.Warn("日期格式不正确");
                return;
            }
            // A setting of zero or less turns the limit off. With the default range, span.Days is
            // 7.
            var setTime = SettingService.Read<int>("QueryDaysLimit");
            if (setTime > 0)
            {
                var span = endTime.Subtract(startTime);
                if (span.Days > setTime)
                {
                    MessageBox.Info(string.Format("当前查询时间间隔超过了设定的查询天数：{0}天", setTime), "");
                    return;
                }
            }
            
            // The buffer is cleared before the reply is known, so an error reply publishes an
            // empty list.
            _luckyMatchInfos.Clear();
            var reply = await QueryHisLuckyInfo();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo);
            }
            else if (reply.Result.Count > 0)
            {
                // 补全股票账号和名称
                var infos = reply.Result;
                // Lookups are awaited one after another, so a record with both fields empty costs
                // two extra round trips.
                for (var i = 0; i < infos.Count; ++i)
                {
                    var info = infos[i];
                    if (string.IsNullOrEmpty(info.StockAccount))
                    {
                        info.StockAccount = await SecuUser.TradeData.GetStockAccountInfo(info.ExchangeType);
                    }

                    if (string.IsNullOrEmpty(info.StockName))
                    {
                        var r = await GetStockInfo(info.StockCode, info.ExchangeType);
                        // A failed lookup leaves the name empty instead of stopping the loop.
                        info.StockName = r.HasError ? string.Empty : r.Response.StockName;
                    }

                    _luckyMatchInfos.Add(info);
                }
            }

            // This is reached after errors and empty results alike. The early returns above skip
            // it and leave the previous results on screen.
            Execute.OnUIThread(UpdateLuckyMatchInfos);
        }
        
        private async Task<Reply<InputConfirmResponse>> GetStockInfo(string stockCode, string exchangeType)
        {
            var input = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = "0",
                StockCode = stockCode,
                ExchangeType = exchangeType,
            };
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(input);
        }

        private async Task<Reply<HisLuckyInfoQryResponse>> QueryHisLuckyInfo()
        {
            var req = new HisLuckyInfoQryRequest(SecuUser)
            {
                StartDate = _beginDate,
                EndDate = _endDate
            };

            return await SecuUser.Api.QueryHisLuckyInfo(req);
        }

        private void UpdateLuckyMatchInfos()
        {
            // Replacing the whole instance makes SetValue raise one change notification, and
            // copying means later changes to the buffer do not reach the view.
            LuckyMatchInfos = new ObservableCollection<HisLuckyInfoQryResponse>(_luckyMatchInfos);
        }
    }
}
