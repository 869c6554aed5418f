namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.ProgrammaticT0.Models;
    using Bribebex.PTrade.Core;
    using Bribebex.WPF.Core;

    /// <summary>
    /// The query strategy Statistics view model.
    /// </summary>
    [Export("QueryStrategyStatisticsViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStrategyStatisticsViewModel : T0TradePlugin
    {
        /// <summary>
        /// The historical volatility key.
        /// </summary>
        private string historiicalVolatilityKey;

        /// <summary>
        /// The transaction details key.
        /// </summary>
        private string transactionDetailsKey;

        /// <summary>
        /// The start date.
        /// </summary>
        private int startDate;

        /// <summary>
        /// The end date.
        /// </summary>
        private int endDate;

        /// <summary>
        /// Gets or sets the statistics type infos.
        /// </summary>
        public ObservableCollection<StatisticsInfo> StatisticsTypeInfos
        {
            get { return GetValue(() => StatisticsTypeInfos); }
            set { SetValue(() => StatisticsTypeInfos, value); }
        }

        /// <summary>
        /// Gets or sets the statistics type info.
        /// </summary>
        public StatisticsInfo StatisticsTypeInfo
        {
            get { return GetValue(() => StatisticsTypeInfo); }
            set { SetValue(() => StatisticsTypeInfo, value); }
        }

        /// <summary>
        /// Gets or sets the start date.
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
                // Keeps the integer field used by the query in step with the bound text; if the
                // text is not a whole number, TryParse sets the field to 0 and that value is what
                // gets queried.
                int.TryParse(this.StartDate, out this.startDate);
            }
        }

        /// <summary>
        /// Gets or sets the end date.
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
                // Same rule as StartDate: unparsable text leaves the integer end date at 0.
                int.TryParse(this.EndDate, out this.endDate);
            }
        }

        /// <summary>
        /// Gets or sets the scheme no.
        /// </summary>
        public string SchemeNo
        {
            get
            {
                return GetValue(() => SchemeNo);
            }

            set
            {
                SetValue(() => SchemeNo, value);
            }
        }

        /// <summary>
        /// Gets or sets the scheme code.
        /// </summary>
        public string SchemeCode
        {
            get
            {
                return GetValue(() => SchemeCode);
            }

            set
            {
                SetValue(() => SchemeCode, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStrategyStatisticsViewModel"/> class.
        /// </summary>
        public QueryStrategyStatisticsViewModel()
        {
            // These keys are stored as StatisticsKey in InitializeCore and compared in the query
            // method, so both places must use these same fields.
            this.historiicalVolatilityKey = "HistoiicalVolatility";
            this.transactionDetailsKey = "TransactionDetails";
            // Assigning through the properties also fills startDate and endDate.
            this.StartDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            this.EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
            this.InitData();
        }

        #region commands

        #region QueryStatisticsInfosCommand

        /// <summary>
        /// Gets the QueryStatisticsInfosCommand.
        /// </summary>
        public ICommand QueryStatisticsInfosCommand
        {
            get { return new AsyncCommand(this.QueryStatisticsInfosCommandExecute); }
        }

        /// <summary>
        /// 查询统计信息.
        /// </summary>
        /// <returns>任务.</returns>
        private async Task QueryStatisticsInfosCommandExecute()
        {
            await this.OnQueryStatisticsInfosCommandExecute();
        }
        #endregion
        #endregion

        /// <summary>
        /// Initializes the data.
        /// </summary>
        private void InitData()
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // The bound collection and its selection are created on the UI thread; until this
            // runs, StatisticsTypeInfo is null.
            Execute.OnUIThread(() => this.InitializeCore());
        }

        /// <summary>
        /// Called when [query statistics infos command execute].
        /// </summary>
        /// <returns>任务.</returns>
        private async Task OnQueryStatisticsInfosCommandExecute()
        {
            // Requires a selected item. The two keys differ, so at most one branch runs, and any
            // other key queries nothing.
            if (this.StatisticsTypeInfo.StatisticsKey == this.historiicalVolatilityKey)
            {
                await T0TradeService.Instance.QueryHisStrategyScheme(this.startDate, this.endDate, this.SchemeNo);
            }

            if (this.StatisticsTypeInfo.StatisticsKey == this.transactionDetailsKey)
            {
                // This call is not awaited, so the command completes without waiting for it.
                T0TradeService.Instance.QueryHisStrategySchemeDetail(
                    this.startDate, this.endDate, this.SchemeNo, this.SchemeCode);
            }
        }

        /// <summary>
        /// The initialize core.
        /// </summary>
        private void InitializeCore()
        {
            this.StatisticsTypeInfos = new ObservableCollection<StatisticsInfo>
            {
                new StatisticsInfo()
                {
                    StatisticsKey = this.historiicalVolatilityKey,
                    StatisticsName = "历史回测"
                },
                new StatisticsInfo()
                {
                    StatisticsKey = this.transactionDetailsKey,
                    StatisticsName = "成交明细"
                },
            };

            // Preselects the first entry so a query always has a type chosen from the start.
            this.StatisticsTypeInfo = this.StatisticsTypeInfos[0];
        }
    }
}
