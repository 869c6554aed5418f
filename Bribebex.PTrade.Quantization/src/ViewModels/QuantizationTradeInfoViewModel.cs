/*
 * Backs a list view of quantized trades: it loads trade records from the quantization API, maps
 * them into bindable rows, and lets the user add, start, pause, stop, delete, rename, restart and
 * inspect them. Every reload goes through OnRefreshed, which fires a one-shot timer at once; the
 * timer then runs TimerOut, QueryTradeList and OnRefresh on a pool thread, and OnRefresh re-arms
 * the timer for 30 seconds. The base IsIdle flag keeps one load or bulk action running at a time.
 * The myLoad flag is set on construction, after an add and after a restart, and makes the next
 * load reset the selection to the first row and announce it. Selection, strategy code and
 * deletions are broadcast to other views as event aggregator messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Microsoft.Win32;
using TORREBEX.WPF.Controls;
using QUABERIX.Core;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under a string contract. NonShared gives each import its own
    /// instance, so the fields below belong to one open view.
    /// </summary>
    [Export("QuantizationTradeInfoViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationTradeInfoViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuantizationTradeInfoViewModel() : base()
        {
            //初始化
            myLoad = true;
            // This default is replaced in OnOpened when a BindingAccount config item exists, and
            // the value is passed to OtherLogin during a restart. myLoad starts true above, so the
            // first load selects and announces the first row.
            myBindingAccount = @"创建策略";

            // Starts empty so that OnAdded's count check and OnRefresh's scan of checked rows work
            // before the first load has finished.
            QuantizationTradeInfos = new ObservableCollection<Models.QuantizationTradeData>();
        }

        /// <summary>
        /// ID of the trade last announced as selected. It is cleared when that trade is deleted,
        /// and OnEdited compares against it to decide whether to republish the new name.
        /// </summary>
        private string curQuantizationTradeID;
        /// <summary>
        /// Maps a frequency code to its display name and is filled from config item keys in
        /// OnOpened. OnRefresh shows a fixed text for any code not found here.
        /// </summary>
        private Dictionary<string, string> myFrequency;
        /// <summary>
        /// Maps a business type value to its display name. Unlike myFrequency, it is keyed by each
        /// config item's Value, and the config item it is read from depends on the account type.
        /// </summary>
        private Dictionary<string, string> myBusinessType;
        /// <summary>
        /// When true, the next OnRefresh clears the selection, then selects and announces the first
        /// row, and finally sets this back to false.
        /// </summary>
        private bool myLoad;
        /// <summary>
        /// Import button found in the view by OnOpened. OnUpLoad disables it and changes its text
        /// while an upload runs.
        /// </summary>
        private HsButton myBtnUpLoad;
        /// <summary>
        /// One-shot timer that drives all list loads. Each Change sets a due time with no period,
        /// and OnRefresh re-arms it for 30 seconds.
        /// </summary>
        private System.Threading.Timer _timer;
        private string myBindingAccount;
        /// <summary>
        /// Last business type passed to SetBusinessType, so the login check runs only when the type
        /// changes.
        /// </summary>
        private string myCurBusinessType;
        /// <summary>
        /// Upper limit on the number of trades, read from config. A value of 0, which a failed
        /// parse also produces, turns the limit off.
        /// </summary>
        private int myMaxTradeCount;

        /// <summary>
        /// 策略交易信息
        /// </summary>
        public ObservableCollection<Models.QuantizationTradeData> QuantizationTradeInfos
        {
            get { return GetValue(() => QuantizationTradeInfos); }
            set { SetValue(() => QuantizationTradeInfos, value); }
        }

        /// <summary>
        /// 当前交易信息
        /// </summary>
        public Models.QuantizationTradeData CurTradeInfo
        {
            get { return GetValue(() => CurTradeInfo); }
            set { SetValue(() => CurTradeInfo, value); }
        }

        /// <summary>
        /// 单击选中项（保存旧的用于刷新选中的值）
        /// </summary>
        public Models.QuantizationTradeData OldSelectTradeInfo
        {
            get { return GetValue(() => OldSelectTradeInfo); }
            set { SetValue(() => OldSelectTradeInfo, value); }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// 模糊效果
        /// </summary>
        public bool IsMatte
        {
            get { return GetValue(() => IsMatte); }
            set { SetValue(() => IsMatte, value); }
        }

        /// <summary>
        /// 双击选中
        /// </summary>
        public ICommand DoubleClickCommand
        {
            // A new command object is built each time the property is read, and the handler
            // receives the row passed as the command parameter.
            get { return new DelegateCommand<Models.QuantizationTradeData>(OnQuantizationTradeSelected); }
        }

        /// <summary>
        /// 新增
        /// </summary>
        public ICommand AddCommand
        {
            get { return new DelegateCommand(OnAdded); }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public ICommand StopCommand
        {
            get { return new DelegateCommand(OnStopped); }
        }

        /// <summary>
        /// 重载策略
        /// </summary>
        public ICommand ReloadCommand
        {
            get { return new DelegateCommand(OnReloaded); }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(OnDeleted); }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new DelegateCommand(OnRefreshed); }
        }

        /// <summary>
        /// 启动
        /// </summary>
        public ICommand StartCommand
        {
            get { return new DelegateCommand<Models.QuantizationTradeData>(OnStarted); }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public ICommand PauseCommand
        {
            get { return new DelegateCommand<Models.QuantizationTradeData>(OnPaused); }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public ICommand EditCommand
        {
            get { return new DelegateCommand<Models.QuantizationTradeData>(OnEdited); }
        }

        /// <summary>
        /// 更换策略并重新启动
        /// </summary>
        public ICommand ReStartCommand
        {
            get { return new DelegateCommand<Models.QuantizationTradeData>(OnReStarted); }
        }

        /// <summary>
        /// 查看
        /// </summary>
        public ICommand CodeCommand
        {
            get { return new DelegateCommand<Models.QuantizationTradeData>(OnCodeViewed); }
        }

        /// <summary>
        /// 选中交易项
        /// </summary>
        public ICommand IsCheckedCommand
        {
            // Receives a bool, and only false has an effect: it clears IsSelectedAll.
            get { return new DelegateCommand<bool>(OnIsChecked); }
        }

        /// <summary>
        /// 全选交易项
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(OnIsAllChecked); }
        }

        /// <summary>
        /// 导入
        /// </summary>
        public ICommand UpLoadCommand
        {
            get { return new DelegateCommand(OnUpLoad); }
        }

        /// <summary>
        /// 回滚
        /// </summary>
        public ICommand SingleStopCommand
        {
            get { return new DelegateCommand(OnSingleStop); }
        }

        /// <summary>
        /// 回滚
        /// </summary>
        public ICommand SingleDeleteCommand
        {
            get { return new DelegateCommand(OnSingleDelete); }
        }

        /// <summary>
        /// 加载插件
        /// </summary>
        public override void OnOpened()
        {
            IsMatte = false;
            // The timer is created only once and starts disabled (-1 for both due time and period
            // is Timeout.Infinite). Reopening the view keeps the existing timer.
            if (_timer == null)
            {
                _timer = new System.Threading.Timer(TimerOut, null, -1, -1);
            }

            // Rebuilt on every open. Dictionary.Add throws on a duplicate config key, which would
            // end OnOpened at this point.
            myFrequency = new Dictionary<string, string>();
            ConfigItem confg = Global.SystemConfig.GetItem(@"ciTradeFrequency");
            if (confg != null)
            {
                foreach (ConfigItem item in confg.Items)
                {
                    myFrequency.Add(item.Key, item.Name);
                }
            }

            myBusinessType = new Dictionary<string, string>();
            // The config item name is a fixed prefix plus the account type, so each account type
            // reads its own list of business types.
            string mt = @"ciTradeBusinessType" + QuantizationStatic.AccountType;
            confg = Global.SystemConfig.GetItem(mt);
            if (confg != null)
            {
                foreach (ConfigItem item in confg.Items)
                {
                    // Keyed by Value, whereas frequencies use Key. OnRefresh looks this dictionary
                    // up with the trade's business_type string.
                    myBusinessType.Add(item.Value, item.Name);
                }
            }

            confg = Global.SystemConfig.GetItem(@"BindingAccount");
            if (confg != null)
                myBindingAccount = confg.Value;

            // If the item is missing, myMaxTradeCount keeps its previous value (0 on the first
            // open). A failed parse such as "abc" sets it to 0, which means no limit.
            confg = Global.SystemConfig.GetItem(@"createTradeCount");
            if (confg != null)
                int.TryParse(confg.Value, out myMaxTradeCount);

            // Looked up by element name in the visual tree of View, so View must already be set.
            // OnUpLoad relies on this reference.
            myBtnUpLoad = VisualTreeOper.FindFirstVisualChild<HsButton>(View, @"ex0");

            // Fires the timer immediately so the list loads as soon as the view opens.
            OnRefreshed();
        }

        /// <summary>
        /// System.Threading.Timer runs this callback on a thread-pool thread, so everything it
        /// starts runs off the UI thread.
        /// </summary>
        private void TimerOut(object state)
        {
            QueryTradeList();
        }

        /// <summary>
        /// Re-arms the timer as a one-shot. time is the delay in milliseconds, and Timeout.Infinite
        /// removes any period, so each call produces one callback. A later call replaces a pending
        /// due time. If no timer exists yet, the null-conditional makes the call do nothing.
        /// </summary>
        private void StartTimer(int time = 30000)
        {
            _timer?.Change(time, Timeout.Infinite);
        }

        private void QueryTradeList()
        {
            // While a bulk action or another load holds IsIdle false, the load is retried one
            // second later rather than dropped.
            if (!IsIdle)
            {
                StartTimer(1000);
                return;
            }
            // Claimed before the task starts. OnRefresh sets it back on both its success and
            // exception paths.
            IsIdle = false;
            Task.Run(OnRefresh);
        }

        private void SetBusinessType(string value)
        {
            // Acts only when the type changes. dev3 checks the Secu user, realTrade checks Futu
            // and realTrade2 checks Option. A nonzero result from CheckUser is published as a
            // NeedUserMessage. Any other type is only recorded.
            if (value != myCurBusinessType)
            {
                myCurBusinessType = value;
                if (myCurBusinessType == @"dev3")
                {
                    UserType userType = LoginHelper.CheckUser(UserType.Secu);
                    if (userType != 0)
                    {
                        NeedUserMessage message = new NeedUserMessage();
                        message.UserType = userType;
                        EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                    }
                }
                else if (myCurBusinessType == @"realTrade")
                {
                    UserType userType = LoginHelper.CheckUser(UserType.Futu);
                    if (userType != 0)
                    {
                        NeedUserMessage message = new NeedUserMessage();
                        message.UserType = userType;
                        EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                    }
                }
                else if (myCurBusinessType == @"realTrade2")
                {
                    UserType userType = LoginHelper.CheckUser(UserType.Option);
                    if (userType != 0)
                    {
                        NeedUserMessage message = new NeedUserMessage();
                        message.UserType = userType;
                        EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the selection at once, then publishes strategy code. The code comes from the
        /// row when the strategy name is already known; otherwise it is fetched by trade ID on a
        /// pool thread.
        /// </summary>
        private void OnQuantizationTradeSelected(Models.QuantizationTradeData data)
        {
            if (data != null)
            {
                curQuantizationTradeID = data.QuantizationTradeID;
                SetBusinessType(data.QuantizationTradeBusinessTypeValue);
                IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Publish(new QuantizationTradeSelectedMessage(data.QuantizationTradeID, data.QuantizationTradeName, data.QuantizationStrategyName, data.QuantizationTradeBusinessTypeValue, data.QuantizationTradeStartTime));

                // An empty strategy name marks a row whose strategy fields the load did not fill
                // because the trade had no attached strategy.
                if (string.IsNullOrEmpty(data.QuantizationStrategyName) == true)
                {
                    Task.Run(() =>
                    {
                        QuantizationApiResult<StrategyInfo> result = QuantizationStatic.GetApi().QueryTradeStrategyByTradeId(data.QuantizationTradeID);
                        // The fetched fields are written into the row on the UI thread, so later
                        // selections of the row skip the fetch. The selection message is sent
                        // again because the first one went out without the strategy name.
                        Execute.OnUIThread(() =>
                        {
                            if (result.ErrorNo == 0 && result.Result != null)
                            {
                                data.QuantizationStrategyID = result.Result.id;
                                data.QuantizationStrategyMode = result.Result.business_mode;
                                data.QuantizationStrategyName = result.Result.name;
                                data.QuantizationStrategyContent = result.Result.content;
                                data.QuantizationStrategyCodeExtend = result.Result.code_extend;
                                IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationStrategyCodeMessage>>().Publish(new QuantizationStrategyCodeMessage(data.QuantizationStrategyContent, data.QuantizationStrategyCodeExtend));
                                IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Publish(new QuantizationTradeSelectedMessage(data.QuantizationTradeID, data.QuantizationTradeName, data.QuantizationStrategyName, data.QuantizationTradeBusinessTypeValue, data.QuantizationTradeStartTime));
                            }
                            else
                            {
                                // On failure, empty code is published so that listeners still get
                                // a code message for this selection.
                                IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationStrategyCodeMessage>>().Publish(new QuantizationStrategyCodeMessage(@"", @""));
                            }
                        });
                    });
                }
                else
                {
                    IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationStrategyCodeMessage>>().Publish(new QuantizationStrategyCodeMessage(data.QuantizationStrategyContent,data.QuantizationStrategyCodeExtend));
                }
            }
        }

        private void OnAdded()
        {
            // Example: with myMaxTradeCount 5 and 5 rows, 5 >= 5, so the user is warned and no
            // dialog opens. With a limit of 0, this check is skipped.
            if (myMaxTradeCount > 0 && QuantizationTradeInfos.Count >= myMaxTradeCount)
            {
                MessageBox.Warn(string.Format("您最多允许创建{0}个交易窗口。\n当前您的窗口数已达{1}个。", myMaxTradeCount, QuantizationTradeInfos.Count), "提示");
                return;
            }
            // The dev2 account type uses its own creation dialog; every other account type uses
            // the common one.
            IPlugin plugin = IoC.Get<IPlugin>(QuantizationStatic.AccountType == "dev2" ? "CreateQuantizationTradeDev2ViewModel" : "CreateQuantizationTradeViewModel");
            bool? x = WindowManager.ShowDialog(plugin);
            // Only a true dialog result reloads. myLoad makes that load select and announce the
            // first row.
            if (x == true)
            {
                myLoad = true;
                OnRefreshed();
            }
        }

        private void OnStopped()
        {
            bool isSelect = false;
            // Returns silently while a load or another bulk action is in progress. Holding IsIdle
            // makes the timer's load wait, and each return path below sets IsIdle back.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            foreach (Models.QuantizationTradeData md in QuantizationTradeInfos)
            {
                if (md.IsChecked == true)
                {
                    isSelect = true;
                    break;
                }
            }
            if (isSelect)
            {
                if (MessageBox.Confirm(@"您确定要暂停选中的交易吗？", @"询问") == MessageBoxResult.No)
                {
                    IsIdle = true;
                    return;
                }
                // Checked IDs are joined with commas in list order, so rows A and C checked give
                // "A,C". They are sent in a single StopTrade call.
                string tradeIds = null;
                foreach (Models.QuantizationTradeData md in QuantizationTradeInfos)
                {
                    if (md.IsChecked == true)
                    {
                        if (tradeIds == null)
                        {
                            tradeIds = md.QuantizationTradeID;
                        }
                        else
                        {
                            tradeIds = tradeIds + "," + md.QuantizationTradeID;
                        }
                    }
                }
                if (tradeIds != null)
                {
                    // A refresh follows whatever StopTrade returns. IsIdle is released first so
                    // the immediate timer load is not deferred by QueryTradeList.
                    QuantizationStatic.GetApi().StopTrade(tradeIds);
                    IsIdle = true;
                    OnRefreshed();
                }
                else
                {
                    IsIdle = true;
                    return;
                }
            }
            else
            {
                IsIdle = true;
                MessageBox.Info(@"\\n请选择要删除的交易", @"信息");
            }
        }

        private void OnReloaded()
        {
            MessageBox.Info(@"策略重载正在开发中,敬请期待~", @"信息");
        }

        private void OnDeleted()
        {
            bool isSelect = false;
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            foreach (Models.QuantizationTradeData md in QuantizationTradeInfos)
            {
                if (md.IsChecked == true)
                {
                    isSelect = true;
                    break;
                }
            }
            if (isSelect)
            {
                if (MessageBox.Confirm(@"您确定要删除选中的交易吗？", @"询问") == MessageBoxResult.No)
                {
                    IsIdle = true;
                    return;
                }
                string tradeIds = null;
                foreach (Models.QuantizationTradeData md in QuantizationTradeInfos)
                {
                    if (md.IsChecked == true)
                    {
                        if (tradeIds == null)
                        {
                            tradeIds = md.QuantizationTradeID;
                        }
                        else
                        {
                            tradeIds = tradeIds + "," + md.QuantizationTradeID;
                        }
                        // Clearing the current ID records that the announced trade is among those
                        // being deleted.
                        if (curQuantizationTradeID == md.QuantizationTradeID)
                        {
                            curQuantizationTradeID = null;
                        }
                    }
                }
                if (tradeIds != null)
                {
                    QuantizationStatic.GetApi().DeleteTrade(tradeIds);
                    IsIdle = true;
                    OnRefreshed();
                    // In that case, messages with null or empty content are published for
                    // position/fund, selection and strategy code, so their listeners drop the
                    // deleted trade.
                    if (curQuantizationTradeID == null)
                    {
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradePositionFundMessage>>().Publish(new QuantizationTradePositionFundMessage(null, null));
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Publish(new QuantizationTradeSelectedMessage(null, null, null, null, null));
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationStrategyCodeMessage>>().Publish(new QuantizationStrategyCodeMessage(@"", @""));
                    }
                }
                else
                {
                    IsIdle = true;
                    return;
                }
            }
            else
            {
                IsIdle = true;
                MessageBox.Info(@"\\n请选择要删除的交易", @"信息");
            }
        }

        /// <summary>
        /// Fires the timer at once instead of loading directly. The load therefore passes through
        /// QueryTradeList's IsIdle guard and runs off the UI thread.
        /// </summary>
        private void OnRefreshed()
        {
            StartTimer(0);
        }

        private void OnStarted(Models.QuantizationTradeData data)
        {
            // Rows without an ID are ignored. After confirmation, a Status of "1" counts as
            // success and triggers a reload; any other status does nothing further.
            if (data.QuantizationTradeID != null && data.QuantizationTradeID != @"")
            {
                if (MessageBox.Confirm(@"您确定要启动[" + data.QuantizationTradeName + @"]吗？", @"询问") == MessageBoxResult.Yes)
                {
                    QuantizationApiResultEx qr = QuantizationStatic.GetApi().StartTrade(data.QuantizationTradeID);
                    if (qr.Status == @"1")
                    {
                        OnRefreshed();
                    }
                }
            }
        }

        private void OnPaused(Models.QuantizationTradeData data)
        {
            // Same flow as starting, but it calls PauseTrade: only a Status of "1" reloads the
            // list.
            if (data.QuantizationTradeID != null && data.QuantizationTradeID != @"")
            {
                if (MessageBox.Confirm(@"您确定要暂停[" + data.QuantizationTradeName + @"]吗？", @"询问") == MessageBoxResult.Yes)
                {
                    QuantizationApiResultEx qr = QuantizationStatic.GetApi().PauseTrade(data.QuantizationTradeID);
                    if (qr.Status == @"1")
                    {
                        OnRefreshed();
                    }
                }
            }
        }

        private void OnEdited(Models.QuantizationTradeData data)
        {
            //修改名称
            ReQuantizationTradeNameViewModel viewModel = IoC.Get<ReQuantizationTradeNameViewModel>(@"ReQuantizationTradeNameViewModel");
            // The dialog receives the trade ID and the current name, and on a true result its
            // NewName is what gets published.
            viewModel.TradeID = data.QuantizationTradeID;
            viewModel.OldName = data.QuantizationTradeName;
            bool? r = WindowManager.ShowDialog(viewModel);
            if (r == true)
            {
                OnRefreshed();
                // Only the currently announced trade needs a new selection message, because a
                // reload with myLoad false keeps the selection without republishing it.
                if (curQuantizationTradeID == data.QuantizationTradeID)
                {
                    IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Publish(new QuantizationTradeSelectedMessage(data.QuantizationTradeID, viewModel.NewName, data.QuantizationStrategyName, data.QuantizationTradeBusinessTypeValue, data.QuantizationTradeStartTime));
                }
            }
        }

        private void OnReStarted(Models.QuantizationTradeData data)
        {
            if (MessageBox.Confirm(@"您确定要更换该交易的策略并重新启动交易吗？", @"询问") != MessageBoxResult.Yes)
            {
                return;
            }
            // Before anything is sent to the server, the login matching the trade's business type
            // is ensured. A missing user is requested through NeedUserMessage, and the restart
            // stops if IsSuccess is false after Publish returns.
            if (data.QuantizationTradeBusinessTypeValue == @"dev3")
            {
                UserType userType = LoginHelper.CheckUser(UserType.Secu);
                if (userType != 0)
                {
                    NeedUserMessage message = new NeedUserMessage();
                    message.UserType = userType;
                    EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                    if (message.IsSuccess == false)
                        return;
                }
                // OtherLogin runs only when the global account or password differs from the pair
                // cached after the last successful login. Success updates that cache, so the next
                // restart skips the login.
                if (Global.CreUser.FundAccount != QuantizationStatic.CreUserName || Global.CreUser.Password != QuantizationStatic.CrePassWord)
                {
                    QuantizationApiResult qr = QuantizationStatic.GetApi().OtherLogin(Global.CreUser.FundAccount, Global.CreUser.Password, null, myBindingAccount);
                    if (qr.ErrorNo != 0)
                    {
                        MessageBox.Error(@"登录失败, 原因: " + qr.ErrorInfo, @"错误");
                        return;
                    }
                    else
                    {
                        QuantizationStatic.CreUserName = Global.CreUser.FundAccount;
                        QuantizationStatic.CrePassWord = Global.CreUser.Password;
                    }
                }
            }
            else if (data.QuantizationTradeBusinessTypeValue == @"realTrade")
            {
                UserType userType = LoginHelper.CheckUser(UserType.Futu);
                if (userType != 0)
                {
                    NeedUserMessage message = new NeedUserMessage();
                    message.UserType = userType;
                    EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                    if (message.IsSuccess == false)
                        return;
                }
                if (Global.FutuUser.FundAccount != QuantizationStatic.FutuUserName || Global.FutuUser.Password != QuantizationStatic.FutuPassWord)
                {
                    // The first attempt passes one code. If the error text equals the message
                    // checked below, it retries once with a second code. Either failure shows the
                    // error and stops the restart.
                    QuantizationApiResult qr = QuantizationStatic.GetApi().OtherLogin(Global.FutuUser.FundAccount, Global.FutuUser.Password, @"0005", myBindingAccount);
                    if (qr.ErrorNo != 0)
                    {
                        if (qr.ErrorInfo == @"动态密码必填")
                        {
                            qr = QuantizationStatic.GetApi().OtherLogin(Global.FutuUser.FundAccount, Global.FutuUser.Password, @"6666", myBindingAccount);
                            if (qr.ErrorNo != 0)
                            {
                                MessageBox.Error(@"登录失败, 原因: " + qr.ErrorInfo, @"错误");
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Error(@"登录失败, 原因: " + qr.ErrorInfo, @"错误");
                            return;
                        }
                    }
                    // Reached only when one of the two attempts succeeded, so the cache holds
                    // credentials that actually logged in.
                    QuantizationStatic.FutuUserName = Global.FutuUser.FundAccount;
                    QuantizationStatic.FutuPassWord = Global.FutuUser.Password;
                }
            }
            else if (data.QuantizationTradeBusinessTypeValue == @"realTrade2")
            {
                UserType userType = LoginHelper.CheckUser(UserType.Option);
                if (userType != 0)
                {
                    NeedUserMessage message = new NeedUserMessage();
                    message.UserType = userType;
                    EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                    if (message.IsSuccess == false)
                        return;
                }
                if (Global.OptionUser.FundAccount != QuantizationStatic.OptionUserName || Global.OptionUser.Password != QuantizationStatic.OptionPassWord)
                {
                    QuantizationApiResult qr = QuantizationStatic.GetApi().OtherLogin(Global.OptionUser.FundAccount, Global.OptionUser.Password, @"0019", myBindingAccount);
                    if (qr.ErrorNo != 0)
                    {
                        MessageBox.Error(@"登录失败, 原因: " + qr.ErrorInfo, @"错误");
                        return;
                    }
                    else
                    {
                        QuantizationStatic.OptionUserName = Global.OptionUser.FundAccount;
                        QuantizationStatic.OptionPassWord = Global.OptionUser.Password;
                    }
                }
            }

            // Blurs the view while the background work runs. The finally block below clears the
            // blur on every path, including early returns and exceptions.
            IsMatte = true;
            Task.Run(() =>
            {
                try
                {
                string ft = data.QuantizationTradeFrequencyValue;
                string am = data.QuantizationStrategyMode;

                // Frequency and mode are taken from the strategy as the server lists it now, found
                // by the row's strategy ID. If the strategy is not found or the query fails, the
                // restart stops before the trade is touched.
                QuantizationApiResult<QuantizationStrategyInfo> qrt = QuantizationStatic.GetApi().QueryStrategyInfos(QuantizationStatic.UserName);
                if (qrt.ErrorNo == 0)
                {
                    QuantizationStrategy qs = qrt.Result.custom_strategy_list.Find((s) => { return s.id == data.QuantizationStrategyID; });
                    if (qs != null)
                    {
                        ft = qs.frequency;
                        am = qs.business_mode;
                    }
                    else
                    {
                        MessageBox.Error(@"未找到该策略所在的策略组，请联系管理员处理。", @"错误");
                        IsMatte = false;
                        return;
                    }
                }
                else
                {
                    MessageBox.Error(@"查询策略组状态失败, 原因: " + qrt.ErrorInfo, @"错误");
                    IsMatte = false;
                    return;
                }

                // A restart is a stop, a delete, then a new add. StopTrade's result is not
                // checked, and the delete result supplies the rebuild fields for the new trade.
                QuantizationStatic.GetApi().StopTrade(data.QuantizationTradeID);
                QuantizationApiResult<QuantizationTradeDeleteInfo> qrr = QuantizationStatic.GetApi().DeleteTrade(data.QuantizationTradeID);
                System.Threading.Thread.Sleep(1000);//让服务器反应过来
                if (qrr.ErrorNo == 0)
                {
                    //再创建
                    QuantizationApiResultEx qre = QuantizationStatic.GetApi().AddTrade(data.QuantizationTradeName, null, data.QuantizationStrategyID, data.QuantizationTradeBusinessTypeValue, ft, null, null, am, null, qrr.Result.is_rebuild, qrr.Result.rebuild_delete_persist, qrr.Result.rebuild_time);

                    // On success, myLoad makes the reload reset the selection and announce the
                    // first row. StartTimer(0) is called directly because this code already runs
                    // on a pool thread.
                    if (qre.Status == @"1")
                    {
                        MessageBox.Success(@"更换策略并重新启动成功，正在刷新...", @"恭喜");
                        myLoad = true;
                        StartTimer(0);
                    }
                    else
                    {
                        MessageBox.Error(qre.Message, @"错误");
                    }
                }
                else
                {
                    MessageBox.Error(@"查询策略组状态失败, 原因: " + qrr.ErrorInfo, @"错误");
                }
                }
                finally
                {
                    IsMatte = false;
                }
            });
        }

        private void OnCodeViewed(Models.QuantizationTradeData data)
        {
            // Shows the row's strategy content in a modal editor. The dialog result is not used.
            QuantizationStrategyCodeEditorViewModel viewModel = IoC.Get<QuantizationStrategyCodeEditorViewModel>(@"QuantizationStrategyCodeEditorViewModel");
            viewModel.StrategyCode = data.QuantizationStrategyContent;
            WindowManager.ShowDialog(viewModel);
        }

        /// <summary>
        /// Unchecking any row clears select-all. Checking a row never sets it, even when every row
        /// ends up checked.
        /// </summary>
        private void OnIsChecked(bool value)
        {
            if (value == false && (IsSelectedAll != value))
            {
                IsSelectedAll = value;
            }
        }

        /// <summary>
        /// Applies the select-all state to every current row. OnRefresh carries the state onto
        /// newly loaded rows through IsSelectedAll.
        /// </summary>
        private void OnIsAllChecked(bool value)
        {
            foreach (Models.QuantizationTradeData data in QuantizationTradeInfos)
            {
                data.IsChecked = value;
            }
        }

        /// <summary>
        /// 更新配置文件
        /// </summary>
        private void OnUpLoad()
        {
            OpenFileDialog open = new OpenFileDialog();
            open.Title = @"选择配置文件";
            // Only files with the filter's extension are offered, and the dialog requires the
            // chosen path and file to exist.
            open.Filter = @"*.yolsp|*.yolsp";
            open.ValidateNames = true;
            open.CheckPathExists = true;
            open.CheckFileExists = true;

            if (open.ShowDialog() == true)
            {
                // Disabled while the upload runs, so the import cannot be started a second time
                // until this one finishes.
                myBtnUpLoad.IsEnabled = false;
                myBtnUpLoad.Content = @"正在导入";

                string fu = open.FileName;
                Task.Run(() =>
                {
                    QuantizationApiResult ret = QuantizationStatic.GetApi().UpLoadStrategyFile(@"/platform/users/file", fu);
                    // The button changes are marshalled to the UI thread whatever the result. The
                    // success or error message is then shown from the pool thread.
                    Execute.OnUIThread(() => {
                        myBtnUpLoad.IsEnabled = true;
                        myBtnUpLoad.Content = @"选择配置文件";
                    });
                    if (ret.ErrorNo == 0)
                    {
                        MessageBox.Success(@"恭喜您，配置文件导入成功...", @"恭喜");
                    }
                    else
                    {
                        MessageBox.Error(ret.ErrorInfo, @"错误");
                    }
                });
            }
        }

        /// <summary>
        /// 停止（回滚）
        /// </summary>
        private void OnSingleStop()
        {
            try
            {
                // Acts on CurTradeInfo alone and ignores the checkboxes. A Status other than "1"
                // shows the server message. Any exception from the call is shown to the user
                // instead of propagating.
                if (CurTradeInfo != null)
                {
                    QuantizationApiResultEx qr = QuantizationStatic.GetApi().StopTrade(CurTradeInfo.QuantizationTradeID);
                    if (qr.Status != @"1")
                    {
                        MessageBox.Error(qr.Message, @"错误");
                    }
                    else
                    {
                        OnRefreshed();
                    }
                }
                else
                {
                    MessageBox.Error(@"请选择要删除的交易", @"错误");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, @"错误");
            }
        }

        /// <summary>
        /// 删除（回滚）
        /// </summary>
        private void OnSingleDelete()
        {
            try
            {
                if (CurTradeInfo != null)
                {
                    // Success here is judged by ErrorNo, whereas the single stop judges by Status.
                    QuantizationApiResult<QuantizationTradeDeleteInfo> qr = QuantizationStatic.GetApi().DeleteTrade(CurTradeInfo.QuantizationTradeID);
                    if (qr.ErrorNo != 0)
                    {
                        MessageBox.Error(qr.ErrorInfo, @"错误");
                    }
                    else
                    {
                        // The current ID is cleared without comparing it to the deleted trade.
                        // Empty messages then clear the listeners before the reload.
                        curQuantizationTradeID = null;
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradePositionFundMessage>>().Publish(new QuantizationTradePositionFundMessage(null, null));
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Publish(new QuantizationTradeSelectedMessage(null, null, null, null, null));
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationStrategyCodeMessage>>().Publish(new QuantizationStrategyCodeMessage(@"",@""));
                        OnRefreshed();
                    }
                }
                else
                {
                    MessageBox.Error(@"请选择要删除的交易", @"错误");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, @"错误");
            }
        }

        /// <summary>
        /// Runs on a pool thread. It loads the trade list, builds a new collection, carries the
        /// selection and check states across, and swaps the collection in. It always re-arms the
        /// timer at the end, because the catch swallows every exception.
        /// </summary>
        private void OnRefresh()
        {
            List<string> selItem = null;
            try
            {
                //尝试用同步, 不成功用异步
                QuantizationApiResult<QuantizationTradeListInfo> qr = QuantizationStatic.GetApi().QueryTradeInfosEx(string.Empty);
                // A nonzero ErrorNo from the first query falls back to the second query once, and
                // only the fallback's result is used after that.
                if (qr.ErrorNo != 0)
                {
                    qr = QuantizationStatic.GetApi().QueryTradeInfos(string.Empty);
                }
                // If both queries fail or trade_info is null, the current list stays as it is and
                // only the timer is re-armed.
                if (qr.ErrorNo == 0 && qr.Result.trade_info != null)
                {
                    ObservableCollection<Models.QuantizationTradeData> collection = new ObservableCollection<Models.QuantizationTradeData>();
                    // Walks trade_info from the end, so rows appear in reverse server order: items
                    // [a, b, c] become rows c, b, a.
                    for (int i = qr.Result.trade_info.Count - 1; i >= 0; i--)
                    {
                        QuantizationTradeInfo info = qr.Result.trade_info[i];
                        Models.QuantizationTradeData data = new Models.QuantizationTradeData();
                        data.IsChecked = false;
                        data.QuantizationTradeID = info.id;
                        // A frequency code not in the map shows a fixed text and leaves
                        // QuantizationTradeFrequencyValue unset.
                        if (myFrequency != null && myFrequency.ContainsKey(info.frequency))
                        {
                            data.QuantizationTradeFrequency = myFrequency[info.frequency];
                            data.QuantizationTradeFrequencyValue = info.frequency;
                        }
                        else
                        {
                            data.QuantizationTradeFrequency = @"未知";
                        }
                        // The trade's own business type takes precedence. The strategy's business
                        // type is used only when the trade has none.
                        string businesType = info.business_type;
                        if (businesType == null && info.strategy != null && info.strategy.business_type != null)
                        {
                            businesType = info.strategy.business_type;
                        }
                        if (myBusinessType != null && businesType != null && myBusinessType.ContainsKey(businesType))
                        {
                            data.QuantizationTradeBusinessType = myBusinessType[businesType];
                            data.QuantizationTradeBusinessTypeValue = businesType;
                        }
                        else
                        {
                            // Unmatched types get the value "live". SetBusinessType and
                            // OnReStarted treat it like any type other than the three they check,
                            // so no login is required.
                            data.QuantizationTradeBusinessType = @"未知";
                            data.QuantizationTradeBusinessTypeValue = @"live";
                        }
                        data.QuantizationTradeName = info.name;
                        data.QuantizationTradeStartTime = info.startTime;
                        data.QuantizationTradeStatus = info.status;
                        // backtestContentId is the fallback strategy ID, and the attached
                        // strategy's id overrides it whenever a strategy is present.
                        data.QuantizationStrategyID = info.backtestContentId;
                        if (info.strategy != null)
                        {
                            data.QuantizationStrategyID = info.strategy.id;
                            data.QuantizationStrategyName = info.strategy.name;
                            data.QuantizationStrategyContent = info.strategy.content;
                            data.QuantizationStrategyCodeExtend = info.strategy.code_extend;
                            data.QuantizationStrategyMode = info.strategy.business_mode;
                        }
                        collection.Add(data);
                    }
                    // On a first load the selection is cleared. Otherwise the old selection is
                    // mapped to the new row with the same ID, or to null if that trade is gone.
                    if (myLoad)
                    {
                        CurTradeInfo = null;
                        OldSelectTradeInfo = null;
                    }
                    else
                    {
                        OldSelectTradeInfo = CurTradeInfo;
                        if (OldSelectTradeInfo != null)
                        {
                            OldSelectTradeInfo = collection.FirstOrDefault((a) => { return a.QuantizationTradeID == OldSelectTradeInfo.QuantizationTradeID; });
                        }
                    }
                    //刷新界面，刷新的时候要判断CheckBox是否需要选中
                    if (IsSelectedAll)//假如全选中
                    {
                        // With select-all on, every new row is checked, including trades that have
                        // just appeared.
                        foreach (Models.QuantizationTradeData d in collection)
                        {
                            d.IsChecked = true;
                        }
                    }
                    else
                    {
                        // Otherwise, IDs checked in the old rows are reapplied to new rows with
                        // the same ID, and IDs whose trade is gone are dropped.
                        selItem = new List<string>();
                        foreach (Models.QuantizationTradeData d in QuantizationTradeInfos)
                        {
                            if (d.IsChecked)
                                selItem.Add(d.QuantizationTradeID);
                        }
                        if (selItem.Count > 0)
                        {
                            foreach (String str in selItem)
                            {
                                Models.QuantizationTradeData d = collection.FirstOrDefault((i) => { return i.QuantizationTradeID == str; });
                                if (d != null)
                                    d.IsChecked = true;
                            }
                        }
                    }
                    // The whole collection is replaced rather than edited in place, which is why
                    // the checks and the selection were copied over first.
                    QuantizationTradeInfos = collection;

                    //第一次加载时，默认选中第一行并发送消息通知
                    if (myLoad)
                    {
                        // Cleared before the notices, so only this load does the first-row
                        // selection.
                        myLoad = false;
                        //提示
                        if (myMaxTradeCount > 0 && QuantizationTradeInfos.Count > myMaxTradeCount)
                        {
                            // This check uses > where OnAdded uses >=. With a limit of 5, exactly
                            // 5 trades warns only when the user tries to add another.
                            MessageBox.Warn(string.Format("您最多允许创建{0}个交易窗口。\n当前您的窗口数已达{1}个。", myMaxTradeCount, QuantizationTradeInfos.Count), "提示");
                        }
                        if (QuantizationTradeInfos.Count > 0)
                        {
                            // Because of the reverse walk, the first row is the last trade in the
                            // server's list.
                            CurTradeInfo = QuantizationTradeInfos[0];
                            if(CurTradeInfo != null)
                            {
                                curQuantizationTradeID = CurTradeInfo.QuantizationTradeID;
                                SetBusinessType(CurTradeInfo.QuantizationTradeBusinessTypeValue);
                                //发送消息通知
                                if (string.IsNullOrEmpty(CurTradeInfo.QuantizationStrategyName) == true)
                                {
                                    // This fetch runs synchronously on the pool thread, unlike the
                                    // background fetch on selection. A failed fetch leaves the
                                    // strategy fields empty.
                                    QuantizationApiResult<StrategyInfo> result = QuantizationStatic.GetApi().QueryTradeStrategyByTradeId(CurTradeInfo.QuantizationTradeID);
                                    if (result.ErrorNo == 0 && result.Result != null)
                                    {
                                        CurTradeInfo.QuantizationStrategyID = result.Result.id;
                                        CurTradeInfo.QuantizationStrategyMode = result.Result.business_mode;
                                        CurTradeInfo.QuantizationStrategyName = result.Result.name;
                                        CurTradeInfo.QuantizationStrategyContent = result.Result.content;
                                        CurTradeInfo.QuantizationStrategyCodeExtend = result.Result.code_extend;
                                    }
                                }
                                // Both messages go out on the UI thread: the selection first, then
                                // the strategy code.
                                Execute.OnUIThread(() => {
                                    IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Publish(new QuantizationTradeSelectedMessage(curQuantizationTradeID, CurTradeInfo.QuantizationTradeName, CurTradeInfo.QuantizationStrategyName, CurTradeInfo.QuantizationTradeBusinessTypeValue,CurTradeInfo.QuantizationTradeStartTime));
                                    IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationStrategyCodeMessage>>().Publish(new QuantizationStrategyCodeMessage(CurTradeInfo.QuantizationStrategyContent, CurTradeInfo.QuantizationStrategyCodeExtend));
                                });
                            }
                        }
                    }
                }
                // Released on success here and in the catch below, so a failed load never blocks
                // later loads or bulk actions.
                IsIdle = true;
            }
            catch
            {
                IsIdle = true;
            }

            // The default 30000 ms restarts polling. Change replaces any due time set while this
            // load ran, such as a one-second retry from QueryTradeList.
            StartTimer();
        }
    }
}
