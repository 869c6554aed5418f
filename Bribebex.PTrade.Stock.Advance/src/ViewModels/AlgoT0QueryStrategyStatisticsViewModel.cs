/*
 * A view model that lets the user pick one of four query kinds and a date range, then asks the
 * current AlgoBarService to refresh the matching data. Start and end dates are kept both as
 * yyyyMMdd strings for binding and as parsed ints that the service calls receive. The constructor
 * subscribes to the static AlgoBarServiceHelper.ServiceSwitch event so that Service follows
 * AlgoBarServiceHelper.Instance, and OnClosed removes that handler. The query command clears
 * IsIdle before awaiting a call and sets it again afterwards.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.WPF.Core;

    /// <summary>
    /// A NonShared creation policy makes each import a new instance, so each instance adds its own
    /// ServiceSwitch handler.
    /// </summary>
    [Export("AlgoT0QueryStrategyStatisticsViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoT0QueryStrategyStatisticsViewModel : QueryPlugin
    {
        /// <summary>
        /// Each of these four strings is both the text shown in the selection list and the value
        /// that QueryHisInfosCommand compares against, so editing one changes both.
        /// </summary>
        private string HisStrategyInfo = "策略账户统计";
        private string HisStrategyPositionInfo = "账户历史盈亏";
        private string PositionCalculationProcess = "账户盈亏";
        private string QueryPositionCalculationProcess = "账户股票盈亏";
        /// <summary>
        /// These ints are filled only by the BeginDate and EndDate setters and are what the service
        /// calls receive.
        /// </summary>
        private int iBeginDate;
        private int iEndDate;

        public List<object> QueryTypeInfos
        {
            get { return base.GetValue(() => this.QueryTypeInfos); }
            set { base.SetValue(() => this.QueryTypeInfos, value); }
        }

        public string QueryTypeInfo
        {
            get { return base.GetValue(() => this.QueryTypeInfo); }
            set { base.SetValue(() => this.QueryTypeInfo, value); }
        }

        public string BeginDate
        {
            get { return base.GetValue(() => this.BeginDate); }
            set
            {
                base.SetValue(() => this.BeginDate, value);
                // A yyyyMMdd string parses to the matching eight-digit int, while non-numeric text
                // leaves iBeginDate at 0 because TryParse outputs 0 on failure.
                int.TryParse(BeginDate, out this.iBeginDate);
            }
        }

        public string EndDate
        {
            get { return base.GetValue(() => this.EndDate); }
            set
            {
                base.SetValue(() => this.EndDate, value);
                int.TryParse(EndDate, out this.iEndDate);
            }
        }

        public string SchemeCode
        {
            get { return base.GetValue(() => this.SchemeCode); }
            set { base.SetValue(() => this.SchemeCode, value); }
        }
        public string SchemeInsCode
        {
            get { return base.GetValue(() => this.SchemeInsCode); }
            set { base.SetValue(() => this.SchemeInsCode, value); }
        }

        public AlgoBarService Service
        {
            get { return base.GetValue(() => this.Service); }
            set { base.SetValue(() => this.Service, value); }
        }

        public string OperatorNo
        {
            get { return base.GetValue(() => this.OperatorNo); }
            set { base.SetValue(() => this.OperatorNo, value); }
        }

        public string StrategyId
        {
            get { return base.GetValue(() => this.StrategyId); }
            set { base.SetValue(() => this.StrategyId, value); }
        }

        public AlgoT0QueryStrategyStatisticsViewModel()
        {
            // These assignments go through the property setters, so iBeginDate and iEndDate are
            // filled here as well.
            this.BeginDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            this.EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
            this.Service = AlgoBarServiceHelper.Instance;
            // ServiceSwitch is static, so it keeps a reference to this instance until OnClosed
            // removes the handler.
            AlgoBarServiceHelper.ServiceSwitch += AlgoBarServiceHelper_ServiceSwitch;
            this.InitQueryTypeInfos();
            base.IsIdle = true;
        }

        private void AlgoBarServiceHelper_ServiceSwitch()
        {
            // Queries started after a switch call the new instance.
            Service = AlgoBarServiceHelper.Instance;
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // Without this removal, the static event would keep calling a closed view model.
            AlgoBarServiceHelper.ServiceSwitch -= AlgoBarServiceHelper_ServiceSwitch;
        }

        public ICommand QueryHisInfosCommand
        {
            get
            {
                // A new AsyncCommand is built on every read of the property.
                return new AsyncCommand(async () =>
                {
                    base.IsIdle = false;
                    // The four labels are distinct, so at most one branch runs, and nothing is
                    // queried if QueryTypeInfo matches none. The first two branches pass scheme
                    // codes, while the last two pass OperatorNo and StrategyId.
                    if (this.QueryTypeInfo == HisStrategyInfo)
                    {
                        await this.Service.RefreshHisSchemeInfos(iBeginDate, iEndDate, this.SchemeCode);
                    }
                    if (this.QueryTypeInfo == PositionCalculationProcess)
                    {
                        await this.Service.RefreshHisStrategySchemeDetail(iBeginDate, iEndDate, this.SchemeCode, this.SchemeInsCode);
                    }
                    if (this.QueryTypeInfo == HisStrategyPositionInfo)
                    {
                        await this.Service.RefreshQueryAccountProfit(iBeginDate, iEndDate, OperatorNo, StrategyId);
                    }
                    if (this.QueryTypeInfo == QueryPositionCalculationProcess)
                    {
                        await this.Service.RefreshQueryAccountStockProfit(iBeginDate,iEndDate,OperatorNo,StrategyId);
                    }
                    base.IsIdle = true;
                });
            }
        }

        private void InitQueryTypeInfos()
        {
            // Each entry is an anonymous object whose Key and Value are the same label, so
            // bindings must reach them by property name.
            this.QueryTypeInfos = new List<object>()
            {
                new
                {
                    Key=this.HisStrategyPositionInfo,
                    Value=HisStrategyPositionInfo
                },
                new
                {
                    Key=this.QueryPositionCalculationProcess,
                    Value=QueryPositionCalculationProcess
                },
                new
                {
                    Key=this.HisStrategyInfo,
                    Value=HisStrategyInfo
                },
               new
                {
                    Key=this.PositionCalculationProcess,
                    Value=PositionCalculationProcess
                }
            };
            // The account history profit query is selected by default.
            this.QueryTypeInfo = this.HisStrategyPositionInfo;
        }
    }
}
