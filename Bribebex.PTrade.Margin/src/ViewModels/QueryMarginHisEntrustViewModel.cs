/*
 * View model for querying historical margin orders by date range. On open it fills the start and
 * end date text from saved settings, then awaits the base class's OnRefresh; the query command
 * does the same. LoadRun checks the dates and the allowed day span, then calls QueryHis. The reply
 * goes into a private buffer list, and the bound collection is replaced on the UI thread. Each
 * date setter keeps an int copy in sync, and the request uses those copies.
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

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 历史委托查询
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMarginHisEntrustViewModel", typeof(IPlugin))]
    
    public class QueryMarginHisEntrustViewModel : QueryPlugin
    { 
        public ObservableCollection<MarginHisEntrustQryResponse> HisEntrustInfos
        {
            get { return GetValue<ObservableCollection<MarginHisEntrustQryResponse>>(() => HisEntrustInfos); }
            set { SetValue(() => HisEntrustInfos, value); }
        }
        public string StartDate
        { 
            get { return GetValue<string>(() => StartDate); } 
            set
            {
                SetValue(() => StartDate, value);
                // Keeps the int copy that LoadRun compares and QueryHis sends; text that is not an
                // integer, such as "abc", sets it to 0.
                if(!int.TryParse(StartDate, out startDate)) 
                    startDate = 0;
            }
        }

        private int startDate;
        public string EndDate
        {
            get { return GetValue<string>(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                if (!int.TryParse(EndDate, out endDate))
                    endDate = 0;
            }
        }
        private int endDate;
        /// <summary>
        /// Working buffer; the bound HisEntrustInfos is rebuilt from it after each query rather
        /// than changed in place.
        /// </summary>
        List<MarginHisEntrustQryResponse> hisEntrustInfos;
        public QueryMarginHisEntrustViewModel()
        {

            this.hisEntrustInfos = new List<MarginHisEntrustQryResponse>();
            HisEntrustInfos = new ObservableCollection<MarginHisEntrustQryResponse>();
        }

        /// <summary>
        /// The dates are set before the refresh because their setters fill the int fields that the
        /// query reads.
        /// </summary>
        public async override void OnOpened()
        {
            StartDate = SettingService.GetStartDate().ToString(Strings.DateFormat);
            EndDate = SettingService.GetEndDate().ToString(Strings.DateFormat);
            await OnRefresh();

        }
        protected async override System.Threading.Tasks.Task Refresh()
        {
            await LoadRun();
        }

        /// <summary>
        /// 查询
        /// </summary>
        public AsyncCommand QueryCommand
        {
            get
            {
                // A new command instance is built on every read of this property.
                return new AsyncCommand(async () => {



                    await OnRefresh();


                });
            }
        }

        async Task LoadRun()
        {
            // Comparing the yyyyMMdd values as integers follows calendar order. Empty start text
            // becomes 0 and passes here, but is caught by the format check below.
            if(startDate>endDate)
            {
                MessageBox.Warn(Strings.LogInTime, Strings.DateComparison);
                return;
            }

            // Text that is not exactly eight digits in yyyyMMdd, which can get past the 0 check
            // above, stops the query with a warning.
            DateTime dt1, dt2;
            // dt1 holds the end date and dt2 the start date.
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt1)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt2))
            {
                MessageBox.Warn("日期格式不正确", Strings.DateComparison);
                return;
            }
            // A setting of zero or less turns off the span limit.
            int days = SettingService.Read<int>(Strings.QueryHistoryEntrust);
            //  注释：18.4.26 限制查询天数，和交易系统保持一致。
            if (days > 0)
            {
                TimeSpan ts = dt1.Subtract(dt2);
                // With days set to 30 and the end 31 days after the start, ts.Days is 31, so the
                // query stops with a notice.
                if (ts.Days > days)
                {

                    MessageBox.Info(string.Format(Strings.DateInterval, days), Strings.TipsTitle);
                    return;
                }
            }

            // Cleared before the call, so an error reply leaves the grid showing an empty
            // collection.
            this.hisEntrustInfos.Clear();
            var response = await QueryHis();



            if(response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, Strings.HisEntrustQry);
            }
            else
            {
                if(response.Result.Count > 0)
                {
                    var list = response.Result;

                    this.hisEntrustInfos.AddRange(list);
                }

            }
            Execute.OnUIThread(() => {
                // The new collection copies the buffer, so the next Clear does not empty what is
                // on screen.
                HisEntrustInfos = new ObservableCollection<MarginHisEntrustQryResponse>(this.hisEntrustInfos);
                
            });


            
        }

        async Task<Reply<MarginHisEntrustQryResponse>> QueryHis()
        {
            // The dates come from the int fields, not from the parsed DateTime values.
            var request = new MarginHisEntrustQryRequest(CreUser)
            {
                StartDate = startDate,
                EndDate = endDate,
                AssetProp = this.CreUser.AssetProp

                

            };
            return await CreUser.Api.QueryMarginHisEntrust(request);
        }
    }
}
