/*
 * Backs the detail window for one arbitrage strategy. It holds two tables of PortInfo rows, A and
 * B, with select-all, clear and three manual order commands. ResetDetail fills the tables from the
 * build or close detail of the chosen strategy in CFAMonitorRegion.MonitorItemsDict, and
 * IsBuildDetail decides which. The manual commands collect the codes of the selected rows and pass
 * them, with CurrentStrategyID and a direction taken from IsBuildDetail, to
 * CF_ArbitrageInfoRegion. SetContainer must run first, because it supplies Container and
 * subscribes to the detail-show change that updates IsBuildDetail and reloads the tables.
 */
namespace SELLAFEN.CrossFutureArbitrage
{
    using QUABERIX.Core;
    using TORREBEX.WPF.Core;
    using SELLAFEN.Common;
    using System.Collections.ObjectModel;
    using System;
    using System.Windows.Input;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using SELLAFEN.DataCenter;

    public class PortfolioDetail : Setting
    {
        public bool IsEnabled
        {
            get
            {
                return GetValue(() => IsEnabled);
            }

            set
            {
                SetValue(() => IsEnabled, value);
            }
        }
        /// <summary>
        /// F表，A表
        /// </summary>
        public ObservableCollection<PortInfo> APortDetail
        {
            get
            {
                return GetValue(() => APortDetail);
            }
            set
            {
                SetValue(() => APortDetail, value);
            }
        }
        /// <summary>
        /// G现货，B表
        /// </summary>
        public ObservableCollection<PortInfo> BPortDetail
        {
            get
            {
                return GetValue(() => BPortDetail);
            }
            set
            {
                SetValue(() => BPortDetail, value);
            }
        }
        /// <summary>
        /// 记录当前运行策略ID，值为空时说明界面无数据，弹窗给出提示
        /// </summary>
        public string CurrentStrategyID
        {
            get
            {
                return GetValue(() => CurrentStrategyID);
            }
            set
            {
                SetValue(() => CurrentStrategyID, value);
            }

        }
        /// <summary>
        /// True shows build detail and sends manual requests as OpenDirectionArbitrage; false shows
        /// close detail and sends CloseDirectionArbitrage.
        /// </summary>
        public bool IsBuildDetail
        {
            get
            {
                return GetValue(() => IsBuildDetail);
            }
            set
            {
                SetValue(() => IsBuildDetail, value);
            }

        }
        /// <summary>
        /// B表全选中
        /// </summary>
        public bool isBallChecked
        {
            // Changed only by the B select-all commands; selecting or clearing single rows does
            // not update it, and ResetDetail leaves it as it is.
            get
            {
                return GetValue(() => isBallChecked);
            }
            set
            {
                SetValue(() => isBallChecked, value);
            }

        }
        /// <summary>
        /// A表全选中
        /// </summary>
        public bool isAallChecked
        {
            // Changed only by the A select-all commands, in the same way as isBallChecked for
            // table B.
            get
            {
                return GetValue(() => isAallChecked);
            }
            set
            {
                SetValue(() => isAallChecked, value);
            }

        }
        /// <summary>
        /// A表全选
        /// </summary>
        public ICommand ACheckedCommand
        {
            get
            {
                // Each read of a command property builds a new RelayCommand around the same
                // private action.
                return new RelayCommand(ACheckedAction);
            }
        }
        /// <summary>
        /// A表全不选
        /// </summary>
        public ICommand AUnCheckedCommand
        {
            get
            {
                return new RelayCommand(AUnCheckedAction);
            }
        }
        /// <summary>
        /// B表全选
        /// </summary>
        public ICommand BCheckedCommand
        {
            get
            {
                return new RelayCommand(BCheckedAction);
            }
        }
        /// <summary>
        /// B表不全选中
        /// </summary>
        public ICommand BUnCheckedCommand
        {
            get
            {
                return new RelayCommand(BUnCheckedAction);
            }
        }
        /// <summary>
        /// 撤单
        /// </summary>
        public ICommand WithdrawCommand
        {
            get
            {
                return new RelayCommand(ManualWithdrawAction);
            }
        }
        /// <summary>
        /// 补单
        /// </summary>
        public ICommand RemedyCommand
        {
            get
            {
                return new RelayCommand(ManualRedeemAction);
            }
        }
        /// <summary>
        /// 撤补
        /// </summary>
        public ICommand WithdrawRemedyCommand
        {
            get
            {
                return new RelayCommand(ManualWithdrawRedeemAction);
            }
        }
        /// <summary>
        /// 清空
        /// </summary>
        public ICommand ClearCommand
        {
            get
            {
                return new RelayCommand(ClearAction);
            }
        }
        /// <summary>
        /// 清空明细窗口数据
        /// </summary>
        void ClearAction()
        {
            // Resets the price, the undealt amount and the response list of each row but keeps the
            // rows, their codes and their selection.
            foreach (var obj in APortDetail)
            {
                obj.LastEntrustPrice = 0;
                obj.UnDealAmount = 0;
                obj.Responses.Clear();
            }
            foreach (var obj in BPortDetail)
            {
                obj.LastEntrustPrice = 0;
                obj.UnDealAmount = 0;
                obj.Responses.Clear();
            }
        }

        bool OptionJudge()
        {
            // A null or empty id shows a message and returns false, and the calling manual command
            // then sends nothing.
            if (CurrentStrategyID == "" || CurrentStrategyID == null)
            {
                Container.MessageBox.Show("请选择撤补策略！");
                return false;

            }
            return true;
        }
        /// <summary>
        /// 手动撤单
        /// </summary>
        void ManualWithdrawAction()
        {
            if (OptionJudge())
            {
                //获取明细表中，选中的AB品种
                HashSet<String> APort = new HashSet<string>();
                foreach (var a in APortDetail)
                {
                    if (a.IsSelected)
                    {
                        APort.Add(a.Code);
                    }
                }
                HashSet<String> BPort = new HashSet<string>();
                foreach (var b in BPortDetail)
                {
                    if (b.IsSelected)
                    {
                        BPort.Add(b.Code);
                    }
                }
                // The initial value is always replaced below; for example, with IsBuildDetail
                // false a withdraw is sent as CloseDirectionArbitrage.
                ArbitrageDirectionEnum arbitrageDirection = ArbitrageDirectionEnum.OpenDirectionArbitrage;
                if (IsBuildDetail)
                {
                    arbitrageDirection = ArbitrageDirectionEnum.OpenDirectionArbitrage;
                }
                else
                {
                    arbitrageDirection = ArbitrageDirectionEnum.CloseDirectionArbitrage;
                }
                // Forwards the A and B codes, the strategy id and the direction; the withdraw
                // itself happens in CF_ArbitrageInfoRegion.
                Container.CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.ManualWithdraw(APort, BPort, CurrentStrategyID, arbitrageDirection);

                Debug.WriteLine(string.Format("Manual运行撤单请求,策略ID：{0};开平标志：{1}", CurrentStrategyID, arbitrageDirection));
            }
        }
        /// <summary>
        /// 手动补单
        /// </summary>
        void ManualRedeemAction()
        {
            // Follows the same steps as ManualWithdrawAction but forwards to ManualRedeem.
            if (OptionJudge())
            {
                //获取明细表中，选中的AB品种
                HashSet<String> APort = new HashSet<string>();
                foreach (var a in APortDetail)
                {
                    if (a.IsSelected)
                    {
                        APort.Add(a.Code);
                    }
                }
                HashSet<String> BPort = new HashSet<string>();
                foreach (var b in BPortDetail)
                {
                    if (b.IsSelected)
                    {
                        BPort.Add(b.Code);
                    }
                }
                ArbitrageDirectionEnum arbitrageDirection = ArbitrageDirectionEnum.OpenDirectionArbitrage;
                if (IsBuildDetail)
                {
                    arbitrageDirection = ArbitrageDirectionEnum.OpenDirectionArbitrage;
                }
                else
                {
                    arbitrageDirection = ArbitrageDirectionEnum.CloseDirectionArbitrage;
                }
                Container.CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.ManualRedeem(APort, BPort, CurrentStrategyID, arbitrageDirection);
                Debug.WriteLine(string.Format("Manual运行补单请求,策略ID：{0};开平标志：{1}", CurrentStrategyID, arbitrageDirection));
            }
        }
        /// <summary>
        /// 手动撤补
        /// </summary>
        void ManualWithdrawRedeemAction()
        {
            // Follows the same steps as ManualWithdrawAction but forwards to ManualWithdrawRedeem.
            if (OptionJudge())
            {
                //获取明细表中，选中的AB品种
                HashSet<String> APort = new HashSet<string>();
                foreach (var a in APortDetail)
                {
                    if (a.IsSelected)
                    {
                        APort.Add(a.Code);
                    }
                }
                HashSet<String> BPort = new HashSet<string>();
                foreach (var b in BPortDetail)
                {
                    if (b.IsSelected)
                    {
                        BPort.Add(b.Code);
                    }
                }
                ArbitrageDirectionEnum arbitrageDirection = ArbitrageDirectionEnum.OpenDirectionArbitrage;
                if (IsBuildDetail)
                {
                    arbitrageDirection = ArbitrageDirectionEnum.OpenDirectionArbitrage;
                }
                else
                {
                    arbitrageDirection = ArbitrageDirectionEnum.CloseDirectionArbitrage;
                }
                Container.CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.ManualWithdrawRedeem(APort, BPort, CurrentStrategyID, arbitrageDirection);
                Debug.WriteLine(string.Format("Manual运行撤补请求,策略ID：{0};开平标志：{1}", CurrentStrategyID, arbitrageDirection));
            }
        }

        void ACheckedAction()
        {
            // A null table is skipped; when the flag already says all rows are selected, the rows
            // are not walked again.
            if (APortDetail != null)
            {
                if (!isAallChecked)
                {
                    foreach (var a in APortDetail)
                    {
                        a.IsSelected = true;
                    }
                    isAallChecked = true;
                }

            }
        }
        void AUnCheckedAction()
        {
            if (APortDetail != null)
            {
                // Clears every row only when the flag is set, then resets the flag so the next
                // select-all runs.
                if (isAallChecked)
                {
                    foreach (var a in APortDetail)
                    {
                        a.IsSelected = false;
                    }
                    isAallChecked = false;
                }
            }
        }
        void BCheckedAction()
        {
            if (BPortDetail != null)
            {
                // Same guard as for table A: rows are selected only when the flag is false.
                if (!isBallChecked)
                {
                    foreach (var b in BPortDetail)
                    {
                        b.IsSelected = true;
                    }
                    isBallChecked = true;
                }
            }
        }
        void BUnCheckedAction()
        {
            if (BPortDetail != null)
            {
                if (isBallChecked)
                {
                    foreach (var b in BPortDetail)
                    {
                        b.IsSelected = false;
                    }
                    isBallChecked = false;
                }
            }
        }
        /// <summary>
        /// 策略选中时候，将明细窗口数据变为对应的数据
        /// </summary>
        /// <param name="StrategyID">当前策略ID</param>
        public void ResetDetail(string StrategyID)
        {
            // The id is stored even if the strategy is unknown, so OptionJudge accepts it and the
            // tables are just left empty.
            if (StrategyID != CurrentStrategyID)
            {
                CurrentStrategyID = StrategyID;
            }
            // 如果配置界面有这个策略
            if (Container.CFAMonitorRegion.MonitorItemsDict.ContainsKey(StrategyID))
            {
                if (IsBuildDetail)
                {
                    // New collections are built from the dictionary's Values, so the displayed
                    // order follows the dictionary's enumeration order.
                    APortDetail = new ObservableCollection<PortInfo>(Container.CFAMonitorRegion.MonitorItemsDict[StrategyID].BuildDetail.APortDetail.Values);
                    BPortDetail = new ObservableCollection<PortInfo>(Container.CFAMonitorRegion.MonitorItemsDict[StrategyID].BuildDetail.BPortDetail.Values);
                }
                else
                {
                    APortDetail = new ObservableCollection<PortInfo>(Container.CFAMonitorRegion.MonitorItemsDict[StrategyID].CloseDetail.APortDetail.Values);
                    BPortDetail = new ObservableCollection<PortInfo>(Container.CFAMonitorRegion.MonitorItemsDict[StrategyID].CloseDetail.BPortDetail.Values);
                }


            }
            else
            {
                // A strategy missing from MonitorItemsDict, including the empty id set by the
                // constructor, gives two empty tables.
                APortDetail = new ObservableCollection<PortInfo>();
                BPortDetail = new ObservableCollection<PortInfo>();
            }

        }

        void SchemesRegion_DetialShowChanged(bool build)
        {
            // Setting the mode before reloading makes ResetDetail choose build or close detail for
            // the current strategy.
            IsBuildDetail = build;
            ResetDetail(CurrentStrategyID);
        }
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // The handler is attached after base.SetContainer because Container must be set before
            // SchemesRegion can be reached.
            Container.SchemesRegion.DetialShowChanged += new Schemes.DetailShowChanged(SchemesRegion_DetialShowChanged);
        }

        public PortfolioDetail()
        {
            // An empty id makes the manual commands refuse until a strategy is selected, and the
            // empty tables let Clear and select-all run before the first ResetDetail.
            CurrentStrategyID = "";
            IsEnabled = true;
            APortDetail = new ObservableCollection<PortInfo>();
            BPortDetail = new ObservableCollection<PortInfo>();
        }
    }
}
