/*
 * Lets the user pick a yyyyMMdd date range, queries the daily floating income of the strategy
 * scheme held by T0TradeService for that range, and refills the shared HisIncomeData collection
 * with one net-income entry per day. OnOpened seeds the range, and the analyze command validates
 * it, toggles IsIdle and BusyText around the query, then passes the reply's records to
 * AnalyzeData. When no scheme is set, the collection is only cleared. Query failures are shown in
 * an error box.
 */
namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.ProgrammaticT0.Models;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using MessageBox = Bribebex.WPF.Core.MessageBox;

    /// <summary>
    /// The query strategy history income view model.
    /// </summary>
    [Export("QueryStrategyHisIncomeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStrategyHisIncomeViewModel : T0TradePlugin
    {
        /// <summary>
        /// Gets or sets the begin date.
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        /// <summary>
        /// Gets or sets the busy text.
        /// </summary>
        public string BusyText
        {
            get { return GetValue(() => BusyText); }
            set { SetValue(() => BusyText, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStrategyHisIncomeViewModel"/> class.
        /// </summary>
        public QueryStrategyHisIncomeViewModel()
        {
        }

        /// <summary>
        /// The on opened.
        /// </summary>
        public override void OnOpened()
        {
            InitData();
        }

        #region Commands

        /// <summary>
        /// Gets the analyze command.
        /// </summary>
        public ICommand AnalyzeCommand
        {
            get { return new DelegateCommand(OnAnalyzed); }
        }

        #endregion

        /// <summary>
        /// Called when [analyzed].
        /// </summary>
        private async void OnAnalyzed()
        {
            // yyyyMMdd integers sort in calendar order, so a negative difference means the begin
            // date is later; equal dates are accepted as a one-day range.
            if (this.EndDate - this.BeginDate < 0)
            {
                MessageBox.Warn("开始日期不能大于结束日期！", "提示");
                // This return comes before the try block, so IsIdle and BusyText are left
                // untouched.
                return;
            }

            try
            {
                this.IsIdle = false;
                this.BusyText = "正在查询...";
                // Clearing before the scheme check means a missing scheme leaves an empty list
                // rather than results from an earlier query.
                T0TradeService.Instance.HisIncomeData.Clear();
                if (T0TradeService.Instance.StrategySchemeInfo != null)
                {
                    // The reply's Result records are copied into a new list before analysis.
                    var datas = new List<DayTradeStrategyHisFloatIncomeQryResponse>(
                        (await this.QueryHisStrategyScheme(
                        this.BeginDate, this.EndDate, T0TradeService.Instance.StrategySchemeInfo.SchemeNo)).Result);
                    this.BusyText = "正在统计...";

                    this.AnalyzeData(datas);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "提示");
            }
            finally
            {
                // Runs after success or any caught failure, so the view never stays busy.
                this.IsIdle = true;
            }
        }

        /// <summary>
        /// 统计数据.
        /// </summary>
        /// <param name="daySchemeInserts">The daily income records.</param>
        private void AnalyzeData(List<DayTradeStrategyHisFloatIncomeQryResponse> daySchemeInserts)
        {
            foreach (var daySchemeInsert in daySchemeInserts)
            {
                // Each day's income is net of fees; for example, TotalIncomeBalance 1500 and
                // TotalFare 200 give TotalIncome 1300.
                var info = new StrategySchemeTotalIncomeInfo()
                        {
                            InitDate = daySchemeInsert.InitDate,
                            TotalIncome = daySchemeInsert.TotalIncomeBalance - daySchemeInsert.TotalFare,
                        };
                // Each add is sent synchronously to the application's dispatcher thread, so the
                // shared collection is changed on the UI thread in record order.
                Application.Current.Dispatcher.Invoke(() => T0TradeService.Instance.HisIncomeData.Add(info));
            }
        }

        /// <summary>
        /// 初始化数据.
        /// </summary>
        private void InitData()
        {
            // The default range ends yesterday, not today.
            var now = DateTime.Now.AddDays(-1);
            // AddMonths clamps to the last valid day, so a range ending on the 31st of a month can
            // start on the 30th or earlier of the previous month.
            var start = now.AddMonths(-1);
            // Formatting then parsing turns the date into a yyyyMMdd integer, the form the request
            // fields take.
            this.BeginDate = int.Parse(start.ToString("yyyyMMdd"));
            this.EndDate = int.Parse(now.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// 查询历史方案浮动收益数据.
        /// </summary>
        /// <param name="startDate">开始日期.</param>
        /// <param name="endDate">结束日期.</param>
        /// <param name="schemeNo">方案编号.</param>
        /// <returns>返回历史浮动收益数据.</returns>
        public async Task<Reply<DayTradeStrategyHisFloatIncomeQryResponse>> QueryHisStrategyScheme(
            int startDate, int endDate, string schemeNo)
        {
            // The request is bound to the current SecuUser session, whose Api sends it.
            var request = new DayTradeStrategyHisFloatIncomeQryRequest(this.SecuUser)
            {
                BeginDate = startDate,
                EndDate = endDate,
                SchemeNo = schemeNo
            };
            return await this.SecuUser.Api.QueryDayTradeStrategyHisFloatIncome(request);
        }
    }
}
