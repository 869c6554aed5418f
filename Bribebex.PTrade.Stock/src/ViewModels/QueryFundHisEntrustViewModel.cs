/*
 * Fetches historical fund entrusts for a date range from two sources and shows them as one list.
 * StartDate and EndDate hold yyyyMMdd text, and each set also parses the text into the integer
 * fields that both request builders send. Refresh validates the range, clears both buffers, then
 * awaits the main trade API query and the company LOF query in turn. It copies each LOF row into
 * the main response type and publishes the merged list on the UI thread. OnOpened seeds both dates
 * from settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so dates and buffers are not shared between
    /// open views.
    /// </summary>
    [Export("QueryFundHisEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryFundHisEntrustViewModel : QueryPlugin
    {
        int beginDate;
        int endDate;
        /// <summary>
        /// Collects main-API rows and then the converted LOF rows; it is reused across refreshes
        /// and cleared at the start of each run.
        /// </summary>
        List<HisEntrustQryResponse> hisEntrustQryResponses;
        List<SecuprtHisEntrustQryResponse> secuptHisEntrustQryResponses;

        public ObservableCollection<HisEntrustQryResponse> HistoryFundEntrustInfos
        {
            get{return GetValue(()=>HistoryFundEntrustInfos);}
            set{SetValue(()=>HistoryFundEntrustInfos,value);}
        }

        public string StartDate
        {
            get{return GetValue(()=>StartDate);}
            set
            {
                SetValue(()=>StartDate, value);
                // If the text is not a number, TryParse sets beginDate to 0 instead of keeping the
                // old value; for example, "abc" gives 0.
                int.TryParse(StartDate, out beginDate);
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

        public QueryFundHisEntrustViewModel()
        {
            hisEntrustQryResponses = new List<HisEntrustQryResponse>();
            secuptHisEntrustQryResponses = new List<SecuprtHisEntrustQryResponse>();
        }

        public override void OnOpened()
        {
            // Assigning the properties runs their setters, so the integer fields are filled here
            // as well.
            StartDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
        }

        protected override async Task Refresh()
        {
            // The refresh path and the query command both run the same validation and query
            // sequence below.
            await Refresh(true);
        }

        async Task Query()
        {
            await Refresh(false);
        }

        private async Task Refresh(bool isFund = false)
        {
            // The check compares the integer copies, and yyyyMMdd numbers sort in date order, so a
            // larger begin value means a later start.
            if (beginDate > endDate)
            {
                MessageBox.Warn("开始日期不能到结束日期，请重新设置查询日期！", "系统提示");
                return;
            }

            // The query stops if the text isn't an eight-digit yyyyMMdd date, even though the
            // int fields above may already hold a parsed number.
            DateTime endDateTime, beginDateTime;
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out endDateTime)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out beginDateTime))
            {
                MessageBox.Warn("日期格式不正确", "系统提示");
                return;
            }

            //配置的日期范围条件控制
            int tradeDateRange = SettingService.Read<int>("TradeDate");
            //控制引设置查询日期范围时
            if (tradeDateRange > 0)
            {
                // Subtract gives end minus begin. With a limit of 30, a span from day 1 to day 31
                // of one month gives Days 30 and passes, while one more day fails.
                TimeSpan dataTime = endDateTime.Subtract(beginDateTime);

                if (dataTime.Days > tradeDateRange)
                {
                    MessageBox.Info(string.Format("查询时间段不能超过{0}天。", tradeDateRange), "系统提示");
                    return;
                }
            }

            // The early returns above leave IsIdle untouched, so only a run that reaches this
            // point marks itself busy.
            IsIdle = false;
            hisEntrustQryResponses.Clear();
            secuptHisEntrustQryResponses.Clear();
            // The two queries are awaited in order, so main rows come first in the merged list and
            // LOF rows follow.
            await GetFundHisInfos();
            await GetSecuptFundHisInfos();
          
            // Only the listed fields are copied, and EntrustDate is filled from InitDate; other
            // fields keep the defaults of a new HisEntrustQryResponse.
            secuptHisEntrustQryResponses.ForEach(a =>
                hisEntrustQryResponses.Add(new HisEntrustQryResponse()
                {
                    InitDate =a.InitDate,
                    EntrustNo=a.EntrustNo,
                    EntrustStatus=a.EntrustStatus,
                    FundAccount =a.FundAccount,
                    StockAccount =a.StockAccount,
                    StockCode =a.StockCode,
                    StockName =a.StockName,
                    ExchangeType =a.ExchangeType,
                    EntrustBS =a.EntrustBS,
                    EntrustType =a.EntrustType,
                    EntrustProp =a.EntrustProp,
                    EntrustAmount =a.EntrustAmount,
                    EntrustPrice =a.EntrustPrice,
                    BusinessAmount =a.BusinessAmount,
                    EntrustDate=a.InitDate
                }));

            // Replacing the whole collection raises one property change for the binding, and the
            // new collection is built from a copy of the list.
            Execute.OnUIThread(()=>{
                HistoryFundEntrustInfos = new ObservableCollection<HisEntrustQryResponse>(hisEntrustQryResponses);
            });

            IsIdle = true;
        }

        async Task GetFundHisInfos()
        {
            Reply<HisEntrustQryResponse> result;

            result = await QueryFundHisEntrust();

            // On error the message is shown and nothing is added, so rows from the other source
            // can still be displayed.
            if (result.HasError)
                MessageBox.Error(result.ErrorInfo, "Error");
            else if (result.Result.Count > 0)
            {
                List<HisEntrustQryResponse> tmp = result.Result;
                hisEntrustQryResponses.AddRange(tmp);
            }
        }

        async Task GetSecuptFundHisInfos()
        {
            Reply<SecuprtHisEntrustQryResponse> result;

            SecuprtHisEntrustQryRequest request = new SecuprtHisEntrustQryRequest(SecuUser)
            {
                StartDate = beginDate,
                EndDate = endDate,
                EnEntrustProp = ((int)EntrustProp.MarginFund).ToString()
            };

            // The company is resolved from SecuUser on every call.
            result = await CompanyService.Instance.GetCompany(SecuUser).GetLOFFundHisEntrustInfos(request);

            if (result.HasError)
                MessageBox.Error(result.ErrorInfo, "Error");
            else if (result.Result.Count > 0)
            {
                List<SecuprtHisEntrustQryResponse> tmp = result.Result;
                secuptHisEntrustQryResponses.AddRange(tmp);
            }
        }

        async Task<Reply<HisEntrustQryResponse>> QueryFundHisEntrust()
        {
            // Both requests carry the same integer dates and filter on MarginFund, sent as its
            // integer code in text.
            HisEntrustQryRequest request = new HisEntrustQryRequest(SecuUser)
            {
                StartDate = beginDate,
                EndDate = endDate,
                EnEntrustProp = ((int)EntrustProp.MarginFund).ToString()
            };

            return await SecuUser.Api.QueryHisEntrust(request);
        }

        public Bribebex.WPF.Core.AsyncCommand QueryCommand
        {
            get
            {
                // Each get builds a new command object around Query.
                return new Bribebex.WPF.Core.AsyncCommand(Query);
            }
        }
    }
}
