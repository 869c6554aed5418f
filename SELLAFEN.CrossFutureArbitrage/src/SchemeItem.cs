/*
 * A trading-scheme region bound to a WPF view. It holds the AutoTradeParam rows, the chosen
 * strategy and its ID, and enable flags for the combo box, the start and stop buttons and the data
 * grid. LoadedCommand sets the initial flags once. SelectedStrategyChangedCommand checks both
 * ports of the chosen strategy, resets the parameter rows and registers the scheme with the
 * container's CFAMonitorRegion. The start and stop commands flip all four flags and ask that
 * region to refresh. Among the members here, Strategies and SelectedStrategy are excluded from
 * JSON, and Update re-resolves the strategy object from the saved SelectedStrategyID.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SELLAFEN.DataCenter;
using Newtonsoft.Json;
using System.Windows.Input;
using System.Windows;
using SELLAFEN.Common;
using TORREBEX.WPF.Core;
namespace SELLAFEN.CrossFutureArbitrage
{

    /// <summary>
    ///  交易类 ，需要序列化
    /// </summary>
    public class SchemeItem : Region
    {
        #region 对象

        /// <summary>
        /// 是否已经加载，用于处理一次性加载的功能，加载完该变量便为true
        /// </summary>
        [JsonIgnore]
        public bool isLoaded { get; set; }



        /// <summary>
        /// 当前对象ID
        /// </summary>
        public string SchemeItemID
        {
            get { return GetValue(() => SchemeItemID); }
            set { SetValue(() => SchemeItemID, value); }
        }


        /// <summary>
        /// 交易信息
        /// </summary>
        public ObservableCollection<AutoTradeParam> AutoTradeParams
        {
            // The constructor supplies an empty collection. SetDefaultTradeParam replaces the
            // whole collection rather than clearing it, so anything holding the old instance keeps
            // the old rows.
            get { return GetValue(() => AutoTradeParams); }
            set { SetValue(() => AutoTradeParams, value); }
        }


        /// <summary>
        /// 策略方案集合
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Strategy> Strategies
        {
            get { return GetValue(() => Strategies); }
            set { SetValue(() => Strategies, value); }
        }

        /// <summary>
        /// 选中的策略方案
        /// </summary>
        [JsonIgnore]
        public Strategy SelectedStrategy
        {
            get { return GetValue(() => SelectedStrategy); }
            set { SetValue(() => SelectedStrategy, value); }
        }

        /// <summary>
        /// 策略ID
        /// </summary>
        public string SelectedStrategyID
        {
            // This ID is the serialized link to the strategy; Update uses it to look up the
            // matching Strategy object after loading.
            get { return GetValue(() => SelectedStrategyID); }
            set { SetValue(() => SelectedStrategyID, value); }
        }


        /// <summary>
        /// 选择组合是否能使能
        /// </summary>
        [JsonIgnore]
        public bool IsComboxEnable
        {
            get { return GetValue(() => IsComboxEnable); }
            set { SetValue(() => IsComboxEnable, value); }
        }

        /// <summary>
        /// 交易启动按钮是否使能
        /// </summary>
        [JsonIgnore]
        public bool IsStartEnable
        {
            get { return GetValue(() => IsStartEnable); }
            set { SetValue(() => IsStartEnable, value); }
        }

        /// <summary>
        /// 交易停止按钮是否使能
        /// </summary>
        [JsonIgnore]
        public bool IsStopEnable
        {
            get { return GetValue(() => IsStopEnable); }
            set { SetValue(() => IsStopEnable, value); }
        }

        [JsonIgnore]
        public bool IsDataGridEnable
        {
            get { return GetValue(() => IsDataGridEnable); }
            set { SetValue(() => IsDataGridEnable, value); }
        }


        /// <summary>
        /// 加载时处理的事件
        /// </summary>
        [JsonIgnore]
        public ICommand LoadedCommand => new RelayCommand(() =>
        {
            // The isLoaded guard applies the initial flags only once per instance, so a second
            // Loaded event does not reset them while a trade is running.
            if (!isLoaded)
            {
                isLoaded = true;
                IsStartEnable = true;
                IsDataGridEnable = true;
                IsStopEnable = false;
                IsComboxEnable = true;
            }
        });

        /// <summary>
        /// 选择改变时处理的事件
        /// </summary>
        [JsonIgnore]
        public ICommand SelectedStrategyChangedCommand => new RelayCommand(() =>
        {
            if (SelectedStrategy != null)
            {
                // A strategy whose PortA or PortB reports IsOk false is rejected. Both the ID and
                // the selection are cleared before the message is shown, so the rest of this
                // command runs with a null strategy.
                if (!SelectedStrategy.PortA.IsOk || !SelectedStrategy.PortB.IsOk)
                {
                    this.SelectedStrategyID = null;
                    this.SelectedStrategy = null;
                    (Container as QCControl).MessageBox.Show("请先设置基差与小数！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    this.SelectedStrategyID = SelectedStrategy.StrategyID;
                }
            }
            else
            {
                this.SelectedStrategyID = null;
            }

            // These steps run on every selection change, including a rejection or a cleared
            // selection. The parameter rows return to the two defaults, and the monitor region
            // receives the current SelectedStrategy, which may be null.
            this.SetDefaultTradeParam();//设置数据集为默认状态
            (Container as CrossFutureArbitrage).CFAMonitorRegion.AddCFAMonitorItem(SelectedStrategy, this);// 添加
            (Container as CrossFutureArbitrage).CFAMonitorRegion.ChangedClear();
        });

        /// <summary>
        /// 启动交易时处理的事件
        /// </summary>
        [JsonIgnore]
        public ICommand StartTradeCommand => new RelayCommand(() =>
        {
            if (IsStartEnable)
            {
                // Starting needs a strategy with both ports set; otherwise the user is told and no
                // flags change.
                if (SelectedStrategy == null || SelectedStrategy.PortA == null || SelectedStrategy.PortB == null)
                {
                    (Container as CrossFutureArbitrage).MessageBox.Show("请检查有没有勾选组合或策略!");
                    return;
                }
                else
                {
                    // The flags are switched before the monitor refresh, so the region receives
                    // this scheme already in its trading state.
                    SetButtonsCanUsed();//按键使能切换
                    (Container as CrossFutureArbitrage).CFAMonitorRegion.RefreshOnTradeStrategy(this);// 更新
                }
            }

        });

        /// <summary>
        /// 停止交易时处理的事件
        /// </summary>
        [JsonIgnore]
        public ICommand StopTradeCommand => new RelayCommand(() =>
        {
            // Stop uses the same toggle as start. The IsStopEnable guard means the toggle only
            // runs from the trading state, which keeps the four flags paired.
            if (IsStopEnable)
            {
                SetButtonsCanUsed(); //按键使能切换
                (Container as CrossFutureArbitrage).CFAMonitorRegion.RefreshOnTradeStrategy(this);// 更新
            }
        });
        #endregion

        #region 方法

        /// <summary>
        /// 刷新自己
        /// </summary>
        public void Update()
        {
            // A disabled start button means the scheme is in its trading state, so running the
            // stop command toggles it back before the strategy is re-resolved.
            if (!IsStartEnable)
            {
                this.StopTradeCommand.Execute(null);//停止自动交易
            }

            if (SelectedStrategyID != null)
            {
                // FirstOrDefault returns null when no strategy carries the saved ID;
                // SelectedStrategy then becomes null while the ID stays set.
                SelectedStrategy = Strategies.FirstOrDefault(a => a.StrategyID == this.SelectedStrategyID);
            }
        }

        /// <summary>
        /// 按键使能切换
        /// </summary>
        private void SetButtonsCanUsed()
        {
            // Each flag is inverted rather than assigned, so the pairing depends on
            // LoadedCommand's starting values. Start true, stop false, combo true and grid true
            // become false, true, false, false after one toggle.
            IsStartEnable = !IsStartEnable;
            IsStopEnable = !IsStopEnable;
            IsComboxEnable = !IsComboxEnable;
            IsDataGridEnable = !IsDataGridEnable;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public SchemeItem()
        {
            CreateCollections();
            isLoaded = false;
        }

        /// <summary>
        /// 新建集合
        /// </summary>
        private void CreateCollections()
        {
            AutoTradeParams = new ObservableCollection<AutoTradeParam>();
        }

        /// <summary>
        /// 设置默认交易参数项
        /// </summary>
        private void SetDefaultTradeParam()
        {
            // The rows are rebuilt as exactly two defaults, an opening-lots row and a closing-lots
            // row. Each starts with a multiplier of 1 and zero counts.
            AutoTradeParams = new ObservableCollection<AutoTradeParam>();
            AutoTradeParam buildNum = new AutoTradeParam() { BuildOrClose = "建仓手数", Multiplier = 1 };//默认的建仓手数
            AutoTradeParam closeNum = new AutoTradeParam() { BuildOrClose = "平仓手数", Multiplier = 1 };//默认的平仓手数
            AutoTradeParams.Add(buildNum);
            AutoTradeParams.Add(closeNum);
        }



        /// <summary>
        /// 开始交易
        /// </summary>
        private void DoStartTrade()
        {
            // One futures entrust request is sent for each element in PortA's collection. The loop
            // does not read PortB's elements.
            foreach (PortfolioElement element in SelectedStrategy.PortA.PortfolioElementCollection)
            {
                FutureEntrustRequest request = CreateEntrustRequest(element);
                request.ModelID = "123456";
                request.Account = (Container as CrossFutureArbitrage).futuAccount.AccountID;
                // The trigger record is built from the account that GetAccount returns for the
                // futures account type.
                TriggerInfos triggerInfos = new TriggerInfos((Container as CrossFutureArbitrage).GetAccount(OptionGroupAccountType.Futures))
                {
                    ModelId = "123456",
                    StrategyID = "",
                    TriggerId = "",
                    TriggerInfo = "下单触发"
                };

                // The final argument is passed as true. The returned response is held only in this
                // local variable.
                FutureEntrustResponse response = SELLAFENContext.EntrustData.FutuEntrust(request, triggerInfos, true);
            }
        }

        /// <summary>
        /// 创建一个委托请求
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private FutureEntrustRequest CreateEntrustRequest(PortfolioElement a)
        {
            // The request copies the element's code, market and amount. Direction and buy/sell are
            // set to the same constants for every element.
            FutureEntrustRequest request = new FutureEntrustRequest();
            request.ContractCode = a.Code;
            request.ExchangeType = a.Market;
            request.EntrustAmount = a.Amount;
            request.FuturesDirection = FuturesDirection.委托;
            request.EntrustBS = EntrustBS.买入;
            return request;
        }
        /// <summary>
        /// 搜索容器，找到自己
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // This override only delegates to the base class. Container, which the commands cast,
            // is whatever the base class stores.
            base.SetContainer(container);
        }
        #endregion
    }


}
