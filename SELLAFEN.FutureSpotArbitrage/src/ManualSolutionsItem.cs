/*
 * Holds one manual arbitrage trade entry: IDs linking it to its owning solution, a source
 * template, a PortfolioInfo, ICommand slots for opening and closing the futures and spot legs, and
 * an order event. The commands are only stored through Region's GetValue/SetValue, so the code
 * that builds the entry must assign them. SetContainer casts and caches the container as the
 * arbitrage instance. InvokeEntrust hands order requests out to subscribers.
 */
using System.Windows.Input;
using SELLAFEN.Common;
using QUABERIX.Common.Models;
using System.Linq.Expressions;
using System.Windows;

namespace SELLAFEN.FutureSpotArbitrage {
    /// <summary>
    /// 手动套利方案生成套利突破交易条目数据类
    /// 手动套利交易方案数据类
    /// 1. 组成：套利突破交易记录 + 套利突破交易记录 + ……
    /// 2. 每一个 ManualSolutionsItem 表示一条套利突破交易记录，一半买入，一般卖出
    /// </summary>
    public class ManualSolutionsItem : Region {
        /// <summary>
        /// 用于记录手动套利界面生成的交易方案来源的模板条目
        /// </summary>
        public TemplateItem template { get; set; }

        //用于记录所属容器手动套利方案ID
        public string ManualSolutionID {
            get { return GetValue(() => ManualSolutionID); }
            set { SetValue(() => ManualSolutionID, value); }
        }

        /// <summary>
        /// 交易条目ID
        /// </summary>
        public string ManualSolutionItemID {
            get { return GetValue(() => ManualSolutionItemID); }
            set { SetValue(() => ManualSolutionItemID, value); }
        }

        public PortfolioInfo PortfolioInfo {
            get { return GetValue(() => PortfolioInfo); }
            set { SetValue(() => PortfolioInfo, value); }
        }

        public ICommand SelectedMunualComboboxItemCommand {
            get { return GetValue(() => SelectedMunualComboboxItemCommand); }
            set { SetValue(() => SelectedMunualComboboxItemCommand, value); }
        }

        /// <summary>
        /// 双边建仓
        /// </summary>
        public ICommand BuildTwoSideCommand {
            get { return GetValue(() => BuildTwoSideCommand); }
            set { SetValue(() => BuildTwoSideCommand, value); }
        }

        /// <summary>
        /// 双边建仓-期货开仓
        /// </summary>
        public ICommand BuildFutureCommand {
            get { return GetValue(() => BuildFutureCommand); }
            set { SetValue(() => BuildFutureCommand, value); }
        }

        /// <summary>
        /// 双边建仓-现货开仓
        /// </summary>
        public ICommand BuildSpotCommand {
            get { return GetValue(() => BuildSpotCommand); }
            set { SetValue(() => BuildSpotCommand, value); }
        }
        /// <summary>
        /// 双边平仓
        /// </summary>
        public ICommand CloseTwoSideCommand {
            get { return GetValue(() => CloseTwoSideCommand); }
            set { SetValue(() => CloseTwoSideCommand, value); }
        }

        /// <summary>
        /// 双边平仓-期货平仓
        /// </summary>
        public ICommand CloseFutureCommand {
            get { return GetValue(() => CloseFutureCommand); }
            set { SetValue(() => CloseFutureCommand, value); }
        }

        /// <summary>
        /// 双边平仓-现货平仓
        /// </summary>
        public ICommand CloseSpotCommand {
            get { return GetValue(() => CloseSpotCommand); }
            set { SetValue(() => CloseSpotCommand, value); }
        }


        CalcCommonFunc CalcOffset;
        FutureSpotArbitrage arbitrage;
        public BasisMonitorCalc ManualTempCalcResult;

        public ManualSolutionsItem()
            : base() {
            // CalcOffset is created here, so it already exists before SetContainer runs.
            // ManualTempCalcResult is not assigned by this class.
            CalcOffset = new CalcCommonFunc();
            
        }

        public override void SetContainer(IContainer container) {
            base.SetContainer(container);
            // The explicit cast throws InvalidCastException when the container is not a
            // FutureSpotArbitrage. A null container passes through and leaves arbitrage null. The
            // base call comes first so that base.Container holds the value being cast.
            arbitrage = (FutureSpotArbitrage)base.Container;
        }

        /// <summary>
        /// 报单事件
        /// </summary>
        public event EntrustEventHandler EntrustEvent = null;
        public void InvokeEntrust(EntrustArgs args) {
            // The null check makes raising the event with no subscribers a no-op. With several
            // handlers attached, each one receives the same args, in subscription order.
            if (EntrustEvent != null)
                EntrustEvent(args);
        }

    }
}
