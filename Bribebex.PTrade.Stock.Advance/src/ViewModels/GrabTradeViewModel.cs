/*
 * Runs a stock "grab" tool that watches whole-market quote snapshots and lists the stocks that are
 * limit-up or have risen past a configured percentage. It can also track a user-kept custom list
 * of codes, and from either list it sends buy orders through a spot or a credit account.
 * QuoteAdapter_OnPublished filters each snapshot and queues it in a blocking collection. A
 * background task started in InitData drains that queue and updates or adds rows under _syncRoot.
 * UI commands change the same dictionaries and collections under that lock. Start/Stop and
 * CustomStart/CustomStop share one snapshot subscription, and settings and the custom code list
 * are kept in configuration.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using Microsoft.Win32;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("GrabTradeViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GrabTradeViewModel : ToolPlugin
    {
        #region Private

        /// <summary>
        /// Guards _monitorDic, _customMonitorDic, MonitorInfos and CustomMonitorInfos, which both
        /// the UI commands and the HandleSnapshot task change.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Holds the tool's settings, filled by InitParameter and changed in place by SetParameter;
        /// new rows take their entrust settings from it.
        /// </summary>
        private GrabTradeParameter _parameter;
        /// <summary>
        /// Maps a stock code to its row in MonitorInfos, so a snapshot can find its row without a
        /// list scan; entries are added and removed together with the collection.
        /// </summary>
        private Dictionary<string, GrabTradeMonitorInfo> _monitorDic = new Dictionary<string, GrabTradeMonitorInfo>();
        /// <summary>
        /// Maps a stock code to its row in CustomMonitorInfos. AddCustom checks it to reject
        /// duplicates, and the quote callback checks it so that custom codes are queued whatever
        /// their price move.
        /// </summary>
        private Dictionary<string, GrabTradeMonitorInfo> _customMonitorDic = new Dictionary<string, GrabTradeMonitorInfo>();
        /// <summary>
        /// Producer/consumer queue: the quote callback only adds to it, and HandleSnapshot takes
        /// items off it one by one.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> _blockingSnapshot = new BlockingCollection<QuoteSnapshot>();
        /// <summary>
        /// Product list for the five A-share markets, set by the GetProductList callback; it is
        /// both the subscription set and the lookup used to resolve custom codes.
        /// </summary>
        private List<QuoteCode> _quoteCodes = new List<QuoteCode>();
        /// <summary>
        /// Last code published by CodeInput, so that selecting the same row again does not
        /// re-publish it.
        /// </summary>
        private string currentStockCode;
        /// <summary>
        /// Makes the credit-data tip appear only the first time credit is checked on this instance.
        /// </summary>
        private bool isShowCreditTips;

        #endregion
        #region overrides

        /// <summary>
        /// 工具第一时间必须设置的参数
        /// </summary>
        protected override bool FirstNeedParameter
        {
            get
            {
                return true;
            }
        }
        #endregion


        #region properties
        /// <summary>
        /// 启用大字体
        /// </summary>
        public bool IsEnableBigFontSize
        {
            get { return GetValue(() => IsEnableBigFontSize); }
            set { SetValue(() => IsEnableBigFontSize, value); }
        }

        /// <summary>
        /// 交易面板
        /// </summary>
        public GrabTradeEntrustPanelViewModel EntrustPanel
        {
            get { return GetValue(() => EntrustPanel); }
            set { SetValue(() => EntrustPanel, value); }
        }

        /// <summary>
        /// 现货资金
        /// </summary>
        public IQueryGroupPanel SecuCapitalQueryView
        {
            get { return GetValue(() => SecuCapitalQueryView); }
            set { SetValue(() => SecuCapitalQueryView, value); }
        }

        /// <summary>
        /// 现货委托
        /// </summary>
        public IQueryGroupPanel SecuEntrustQueryView
        {
            get { return GetValue(() => SecuEntrustQueryView); }
            set { SetValue(() => SecuEntrustQueryView, value); }
        }

        /// <summary>
        /// 信用资金
        /// </summary>
        public IQueryGroupPanel MarginCapitalQueryView
        {
            get { return GetValue(() => MarginCapitalQueryView); }
            set { SetValue(() => MarginCapitalQueryView, value); }
        }

        /// <summary>
        /// 信用委托
        /// </summary>
        public IQueryGroupPanel MarginEntrustQueryView
        {
            get { return GetValue(() => MarginEntrustQueryView); }
            set { SetValue(() => MarginEntrustQueryView, value); }
        }

        /// <summary>
        /// 监控数据
        /// </summary>
        public ObservableCollection<GrabTradeMonitorInfo> MonitorInfos
        {
            get { return GetValue(() => MonitorInfos); }
            set { SetValue(() => MonitorInfos, value); }
        }

        /// <summary>
        /// 自定义监控数据
        /// </summary>
        public ObservableCollection<GrabTradeMonitorInfo> CustomMonitorInfos
        {
            get { return GetValue(() => CustomMonitorInfos); }
            set { SetValue(() => CustomMonitorInfos, value); }
        }

        /// <summary>
        /// 是否正在捕捉
        /// </summary>
        public bool IsMonitoring
        {
            get { return GetValue(() => IsMonitoring); }
            set { SetValue(() => IsMonitoring, value); }
        }

        /// <summary>
        /// 是否正在自定义捕捉
        /// </summary>
        public bool IsCustomMonitoring
        {
            get { return GetValue(() => IsCustomMonitoring); }
            set { SetValue(() => IsCustomMonitoring, value); }
        }

        /// <summary>
        /// 当前行情代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 输入的代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 信用账户
        /// </summary>
        public bool UseCredit
        {
            get { return GetValue(() => UseCredit); }
            set { SetValue(() => UseCredit, value); }
        }

        /// <summary>
        /// 使用信用账户
        /// </summary>
        public bool UseCreditChecked
        {
            get { return GetValue(() => UseCreditChecked); }
            set { SetValue(() => UseCreditChecked, value, async () =>
            {
                // Turning the box on needs a valid credit login. Turning it off skips the check
                // and goes straight to updating UseCredit and the entrust panel.
                if (UseCreditChecked)//如果选中了信用账户
                {
                    if (!isShowCreditTips)
                    {
                        MessageBox.Info("数据来源于信用柜台，如果数据未更新，请点击刷新按钮", "提示");
                        isShowCreditTips = true;
                    }
                    // If CheckCreditUser fails, the box is set back to false and the method
                    // returns, so UseCredit and the entrust panel are not changed by this call.
                    var valid = CheckCreditUser();//检测信用账号有效性
                    if (!valid)
                    {
                        UseCreditChecked = false;//如果信用账号未登录，返回时修改信用账户选中状态
                        return;
                    }
                }
                UseCredit = UseCreditChecked;//联动选中信用账户
                if (UseCredit)
                {
                    // Only the first panel of each margin group is refreshed, which is the entrust
                    // list and the position list as added in InitMenu.
                    await MarginEntrustQueryView.Panels.First().OnRefresh();
                    await MarginCapitalQueryView.Panels.First().OnRefresh();
                }
                // The entrust panel gets the flag after the refreshes finish, because of the
                // awaits.
                EntrustPanel.UseCredit = UseCreditChecked;//传递交易面板
            });
            }
        }


        /// <summary>
        /// 首先选中的选项卡
        /// </summary>
        public int CTabSelectedIndex
        {
            get { return GetValue(() => CTabSelectedIndex); }
            set { SetValue(() => CTabSelectedIndex, value); }
        }
        #endregion

        #region ctor

        public GrabTradeViewModel()
        {
            // InitMenu must run before UpdateGroup and UpdateMenu, because those forward to the
            // panels it creates and would hit null members otherwise.
            IsEnableBigFontSize = SettingService.Read<bool>(Constant.MODULECONFIG_ISENABLEBIGFONTSIZE);
            MonitorInfos = new ObservableCollection<GrabTradeMonitorInfo>();
            CustomMonitorInfos = new ObservableCollection<GrabTradeMonitorInfo>();
            
            InitMenu();
            UpdateGroup(146);
            //这里需要注意，后续菜单可能会不一样
            TradeMenuId = int.Parse(Constant.TOOL_GRAB_TRADE);
            UpdateMenu(TradeMenuId);
        }
        #endregion
        #region public override

        /// <summary>
        /// 关闭回调
        /// </summary>
        public override void OnClosed()
        {
            // Ends only the grab mode. Stop clears its rows and cancels the shared subscription
            // only if custom mode is also off.
            StopCommand.Execute(null);//停止捕捉
            base.OnClosed();
        }

        /// <summary>
        /// 通知改变分组
        /// </summary>
        /// <param name="groupId"></param>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // Forwards the group to the entrust panel and all four query groups, so they follow
            // the same linked group as this tool.
            EntrustPanel.UpdateGroup(groupId);
            SecuCapitalQueryView.UpdateGroup(groupId);
            SecuEntrustQueryView.UpdateGroup(groupId);
            MarginCapitalQueryView.UpdateGroup(groupId);
            MarginEntrustQueryView.UpdateGroup(groupId);
        }

        /// <summary>
        /// 通知改变菜单
        /// </summary>
        /// <param name="menuid"></param>
        public override void UpdateMenu(int menuid)
        {
            base.UpdateMenu(menuid);
            // Forwards the menu id in the same way as UpdateGroup, to the entrust panel and the
            // four query groups.
            EntrustPanel.UpdateMenu(menuid);
            SecuCapitalQueryView.UpdateMenu(menuid);
            SecuEntrustQueryView.UpdateMenu(menuid);
            MarginCapitalQueryView.UpdateMenu(menuid);
            MarginEntrustQueryView.UpdateMenu(menuid);
        }

        #endregion

        #region protected override
        protected override void InitParameter()
        {
            // Each value falls back to the default given here when it is not yet configured: for
            // example 0.08 for UpDownPercent, 0.18 for GEMUpDownPercent and 1,000,000 for
            // EntrustBalance. SaveParameter writes back the same keys.
            _parameter = new GrabTradeParameter
            {
                IsUsed = ConfigHelper.Read<bool>(Constant.CONFIG_TOOL_GRABTRADE, "IsUsed"),
                UpDownPercent = ConfigHelper.Read<double>(Constant.CONFIG_TOOL_GRABTRADE, "UpDownPercent", 0.08, true),
                GEMUpDownPercent = ConfigHelper.Read<double>(Constant.CONFIG_TOOL_GRABTRADE, "GEMUpDownPercent", 0.18, true),
                EntrustBalance = ConfigHelper.Read<double>(Constant.CONFIG_TOOL_GRABTRADE, "EntrustBalance", 1000000, true),
                EntrustHandicap = ConfigHelper.Read<Handicap>(Constant.CONFIG_TOOL_GRABTRADE, "EntrustHandicap", Handicap.Buy1, true),
                HandicapOffset = ConfigHelper.Read<int>(Constant.CONFIG_TOOL_GRABTRADE, "HandicapOffset", 0, true),
                CrdtBuyEntrustType = ConfigHelper.Read<char>(Constant.CONFIG_TOOL_GRABTRADE, "CrdtBuyEntrustType", '6', true),
                CrdtSellEntrustType = ConfigHelper.Read<char>(Constant.CONFIG_TOOL_GRABTRADE, "CrdtSellEntrustType", '6', true),
                EntrustConfirm = ConfigHelper.Read<bool>(Constant.CONFIG_TOOL_GRABTRADE, "EntrustConfirm", true, true),
                ReEntrustConfirm = ConfigHelper.Read<bool>(Constant.CONFIG_TOOL_GRABTRADE, "ReEntrustConfirm", true, true)
            };

            // Parameter, from the base class, gets the same object as _parameter. Later edits to
            // _parameter are therefore seen by SaveParameter, which reads Parameter.
            Parameter = _parameter;
        }

        protected override async Task InitData()
        {
            // LoadCustomMonitor resolves codes against _quoteCodes, so saved custom codes are
            // found only if the product list callback has already stored the list. The handler is
            // attached before the consumer task starts, and the queue holds snapshots until the
            // task takes them.
            GetProductList();
            LoadCustomMonitor();
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            Task.Factory.StartNew(HandleSnapshot);
            await base.InitData();
        }

        protected override void SetParameter()
        {
            // The dialog gets the current parameters and whether grab monitoring is running.
            var viewModel = new GrabTradeConfigViewModel(_parameter, IsMonitoring);
            var dialogResult = WindowManager.ShowDialog(viewModel);
            if (dialogResult == true)
            {
                // The change flags are computed before _parameter is overwritten, because
                // afterwards the old and new values could no longer be compared.
                var changedUpDown_GEMUpDown = _parameter.UpDownPercent != viewModel.UpDownPercent || _parameter.GEMUpDownPercent != viewModel.GEMUpDownPercent;
                var changedCrdtBuyType = _parameter.CrdtBuyEntrustType != viewModel.CrdtBuyEntrustType;
                var changedCrdtSellType = _parameter.CrdtSellEntrustType != viewModel.CrdtSellEntrustType;
                _parameter.UpDownPercent = viewModel.UpDownPercent;
                _parameter.GEMUpDownPercent = viewModel.GEMUpDownPercent;
                _parameter.EntrustBalance = viewModel.EntrustBalance;
                _parameter.EntrustHandicap = viewModel.EntrustHandicap;
                // A cleared offset field (null) is stored as 0.
                _parameter.HandicapOffset = viewModel.HandicapOffset ?? 0;
                _parameter.CrdtBuyEntrustType = viewModel.CrdtBuyEntrustType;
                _parameter.CrdtSellEntrustType = viewModel.CrdtSellEntrustType;
                _parameter.EntrustConfirm = viewModel.EntrustConfirm;
                _parameter.ReEntrustConfirm = viewModel.ReEntrustConfirm;
                // Pushes the new values into the template-based custom rows and into the grab
                // rows. A threshold change may also drop grab rows, then the settings are saved.
                UpdateCustomParameter(changedUpDown_GEMUpDown);
                SaveParameter();
                if (UseCreditChecked)
                {
                    // Only with credit in use are the panel's credit amounts queried again, with
                    // '1' for a changed buy type and '2' for a changed sell type.
                    if (changedCrdtBuyType)
                        EntrustPanel.ReQueryCrdtEnableAmount('1');
                    if (changedCrdtSellType)
                        EntrustPanel.ReQueryCrdtEnableAmount('2');
                }
            }
        }

        protected override void SaveParameter()
        {
            // The pattern match skips saving if Parameter is not a GrabTradeParameter. IsUsed is
            // saved and read without the trailing true argument that every other key uses.
            if (Parameter is GrabTradeParameter para)
            {
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "IsUsed", value: para.IsUsed);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "UpDownPercent", para.UpDownPercent, true);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "GEMUpDownPercent", para.GEMUpDownPercent, true);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "EntrustBalance", para.EntrustBalance, true);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "EntrustHandicap", para.EntrustHandicap, true);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "HandicapOffset", para.HandicapOffset, true);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "CrdtBuyEntrustType", para.CrdtBuyEntrustType, true);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "CrdtSellEntrustType", para.CrdtSellEntrustType, true);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "EntrustConfirm", para.EntrustConfirm, true);
                ConfigHelper.Save(Constant.CONFIG_TOOL_GRABTRADE, "ReEntrustConfirm", para.ReEntrustConfirm, true);
            }
        }

        protected override void SaveData(bool isTimeSave = false)
        {
            // Saves the custom code list together with the base data, and the base call always
            // gets isTimeSave false.
            SaveCustomMonitor();
            base.SaveData(isTimeSave: false);


        }
        #endregion
        #region Commands

        /// <summary>
        /// 开始捕捉命令
        /// </summary>
        public ICommand StartCommand
        {
            // Each read of a command property builds a new command object around the private
            // method.
            get { return new DelegateCommand(Start); }
        }

        /// <summary>
        /// 停止捕捉命令
        /// </summary>
        public ICommand StopCommand
        {
            get { return new DelegateCommand(Stop); }
        }

        /// <summary>
        /// 开始自定义捕捉命令
        /// </summary>
        public ICommand CustomStartCommand
        {
            get { return new DelegateCommand(CustomStart); }
        }

        /// <summary>
        /// 停止自定义捕捉命令
        /// </summary>
        public ICommand CustomStopCommand
        {
            get { return new DelegateCommand(CustomStop); }
        }

        /// <summary>
        /// 代码输入命令
        /// </summary>
        public ICommand CodeInputCommand
        {
            get { return new DelegateCommand<GrabTradeMonitorInfo>(CodeInput); }
        }

        /// <summary>
        /// 委托命令
        /// </summary>
        public ICommand EntrustCommand
        {
            // Async command, so the entrust flow can await the order reply.
            get { return new AsyncCommand<GrabTradeMonitorInfo>(Entrust); }
        }

        /// <summary>
        /// 导入命令
        /// </summary>
        public ICommand ImportCommand
        {
            get { return new DelegateCommand(Import); }
        }

        /// <summary>
        /// 导出命令
        /// </summary>
        public ICommand ExportCommand
        {
            get { return new DelegateCommand(Export); }
        }

        /// <summary>
        /// 添加自定义命令
        /// </summary>
        public ICommand AddCustomCommand
        {
            get { return new DelegateCommand(AddCustom); }
        }

        /// <summary>
        /// 编辑自定义命令
        /// </summary>
        public ICommand ModifyCustomCommand
        {
            get { return new DelegateCommand<GrabTradeMonitorInfo>(ModifyCustom); }
        }

        /// <summary>
        /// 删除自定义命令
        /// </summary>
        public ICommand DeleteCustomCommand
        {
            get { return new DelegateCommand<GrabTradeMonitorInfo>(DeleteCustom); }
        }
        #endregion

        #region method

        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InitMenu()
        {
            // Builds the entrust panel and four query groups of two plugins each. The spot groups
            // filter out rows whose ExchangeType is "2" or "S", and the margin groups have no
            // filter.
            EntrustPanel = new GrabTradeEntrustPanelViewModel();
            SecuEntrustQueryView = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;

            var entrustOrder = IoC.Get<IPlugin>("QueryStockEntrustViewModel") as IQueryPlugin ;
            entrustOrder.Title = "当日委托";
            entrustOrder.ShowRefresh = false;
            // The filter casts the row with as, so it expects only EntrustQryResponse items; the
            // deal and position filters below expect their own response types in the same way.
            entrustOrder.Filter = obj =>
            {
                var item = obj as EntrustQryResponse;
                return item.ExchangeType != "2" && item.ExchangeType != "S";
            };
            entrustOrder.TradeMenuId = TradeMenuId;
            SecuEntrustQueryView.Panels.Add(entrustOrder);

            var todayDeal = IoC.Get<IPlugin>("QueryStockDealViewModel") as IQueryPlugin ;
            todayDeal.Title = "历史委托";
            todayDeal.ShowRefresh = false;
            todayDeal.Filter = obj =>
            {
                var item = obj as DealQryResponse;
                return item.ExchangeType != "2" && item.ExchangeType != "S";
            };
            SecuEntrustQueryView.Panels.Add(todayDeal);

            SecuCapitalQueryView = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
            var secuPosition = IoC.Get<IPlugin>("QueryStockPositionViewModel") as IQueryPlugin ;
            secuPosition.Title = "股票持仓";
            // Only the position panels show a refresh button; the other plugins are created with
            // it off.
            secuPosition.ShowRefresh = true;
            secuPosition.Filter = obj =>
            {
                var item = obj as PositionQryResponse;
                return item.ExchangeType != "2" && item.ExchangeType != "S";
            };
            secuPosition.TradeMenuId = TradeMenuId;
            SecuCapitalQueryView.Panels.Add(secuPosition);

            var secuCapital = IoC.Get<IPlugin>("QueryStockCapitalViewModel") as IQueryPlugin ;
            secuCapital.Title = "普通资金";
            secuCapital.ShowRefresh = false;
            SecuCapitalQueryView.Panels.Add(secuCapital);

            MarginEntrustQueryView = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;

            var crdtEntrustOrder = IoC.Get<IPlugin>("QueryMarginEntrustViewModel") as IQueryPlugin ;
            crdtEntrustOrder.Title = "当日委托";
            crdtEntrustOrder.ShowRefresh = false;
            MarginEntrustQueryView.Panels.Add(crdtEntrustOrder);

            var crdtTodayDeal = IoC.Get<IPlugin>("QueryMarginDealViewModel") as IQueryPlugin ;
            crdtTodayDeal.Title = "历史委托";
            crdtTodayDeal.ShowRefresh = false;
            MarginEntrustQueryView.Panels.Add(crdtTodayDeal);

            MarginCapitalQueryView = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
            var crdtPosition = IoC.Get<IPlugin>("QueryMarginPositionViewModel") as IQueryPlugin ;
            crdtPosition.Title = "股票持仓";
            crdtPosition.ShowRefresh = true;
            crdtPosition.TradeMenuId = TradeMenuId;
            MarginCapitalQueryView.Panels.Add(crdtPosition);

            var crdtCapital = IoC.Get<IPlugin>("QueryMarginCapitalViewModel") as IQueryPlugin ;
            crdtCapital.Title = "普通资金";
            crdtCapital.ShowRefresh = false;
            MarginCapitalQueryView.Panels.Add(crdtCapital);
        }

        /// <summary>
        /// 加载上次未关闭捕捉的所有代码
        /// </summary>
        private void LoadCustomMonitor()
        {
            // The key is the spot client id plus the tool id, the same key that SaveCustomMonitor
            // writes, so each client has its own saved list.
            var config = Global.UserConfig.GetItem($"{SecuUser.ClientId}_{Constant.TOOL_GRAB_TRADE}");
            if (config != null)
            {
                CustomMonitorInfos = GetCustomMonitorInfo(config.Value);
                foreach (var info in CustomMonitorInfos)
                {
                    // GetCustomMonitorInfo has already removed repeated codes, which keeps Add
                    // from failing on a duplicate key.
                    _customMonitorDic.Add(info.StockCode, info);
                }
            }
        }

        /// <summary>
        /// 更新模板参数
        /// </summary>
        /// <param name="changed"></param>
        private void UpdateCustomParameter(bool changed)
        {
            // Template rows in the custom list always get the new parameters. Grab rows are also
            // filtered again, but only when monitoring is on and a threshold changed.
            lock (_syncRoot)
            {
                foreach (var info in CustomMonitorInfos)
                {
                    if (info.UseTemplate)
                    {
                        info.UpdateParameterInfo(_parameter);
                    }
                }

                changed = IsMonitoring && changed;

                for (int i = 0; i < MonitorInfos.Count; i++)
                {
                    if (changed)
                    {
                        QuoteSnapshot snapshot = MonitorInfos[i].Snapshot;
                        // With a new threshold, a row that is neither limit-up nor past the
                        // threshold is dropped from both the dictionary and the list. Example:
                        // rows A, B, C where B no longer qualifies; at i=1 B is removed and i goes
                        // back to 0, so the loop continues at i=1, now C.
                        if (!snapshot.IsLimitUp(false) && !IsReached(snapshot))
                        {
                            _monitorDic.Remove(MonitorInfos[i].StockCode);
                            MonitorInfos.Remove(MonitorInfos[i]);
                            i--;
                            continue;
                        }
                    }

                    // Rows that stay, and every row when nothing changed, take the new entrust
                    // parameters.
                    MonitorInfos[i].UpdateParameterInfo(_parameter);
                }
            }
        }


        private void GetProductList()
        {
            // The five markets are requested together; the callback stores a list with duplicates
            // removed by QuoteCodeDistinctProvince.
            QuoteHelper.GetProductList(new List<QuoteCode>()
            {
                new QuoteCode { MarketCode = MarketCode.上海A股 },
                new QuoteCode { MarketCode = MarketCode.深圳A股 },
                new QuoteCode { MarketCode = MarketCode.深圳中小企业 },
                new QuoteCode { MarketCode = MarketCode.上海科创 },
                new QuoteCode { MarketCode = MarketCode.深圳创业企业 }
            },
                list =>
                {
                    // 批量获取后，代码表可能有重复，导致捕捉重复
                    _quoteCodes = list.Distinct(new QuoteCodeDistinctProvince()).ToList();
                });
        }

        /// <summary>
        /// 订阅全市场行情
        /// </summary>
        private void PrivateGrabMonitor()
        {
            // Subscribes the whole product list with this view model as the subscriber. Start and
            // CustomStart call it only when the other mode is off, so both modes share one
            // subscription.
            QuoteHelper.SubscribeSnapshot(_quoteCodes, this, SubscribeType.Snapshot);
        }

        /// <summary>
        /// 取消订阅公共行情
        /// </summary>
        private void CancelPrivateGrabMonitor()
        {
            // Called only when both modes are off, so one mode stopping never cuts the other's
            // quotes.
            QuoteHelper.CancelSubscribeSnapshot(_quoteCodes, this);
        }


        /// <summary>
        /// 行情回调
        /// </summary>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // Drops everything while neither mode is on, so nothing is queued between Stop and the
            // next Start.
            if (!IsMonitoring && !IsCustomMonitoring)
                return;

            // Any name containing "ST" is skipped, and this check comes before the suspension and
            // empty-data checks.
            if (snapshot.Name.Contains("ST"))//过滤ST个股
                return;

            //停盘
            if (snapshot.TradeStatus == TradeStatus.Suspension || snapshot.TradeStatus == TradeStatus.Break)
            {
                return;
            }

            // A snapshot with no name and zero open and previous close carries no usable price and
            // is not queued.
            if (string.IsNullOrEmpty(snapshot.Name) && snapshot.OpenPrice == 0M && snapshot.PreClose == 0M)
            {
                return;
            }

            // Custom and already-tracked codes are always queued so their rows keep updating. Any
            // other code is queued only if it is limit-up or has reached the configured rise.
            if (_customMonitorDic.ContainsKey(snapshot.ProdCode) || _monitorDic.ContainsKey(snapshot.ProdCode)
                || snapshot.IsLimitUp(false) || IsReached(snapshot))
                _blockingSnapshot.Add(snapshot);
        }

        /// <summary>
        /// 启动处理任务
        /// </summary>
        private void HandleSnapshot()
        {
            // Blocks while the queue is empty and handles snapshots one at a time, in the order
            // the callback added them.
            foreach (var snapshot in _blockingSnapshot.GetConsumingEnumerable())
            {
                try
                {
                    // A mode may have stopped after the snapshot was queued, so the flags are read
                    // again here.
                    if (!IsMonitoring && !IsCustomMonitoring)
                        continue;

                    lock (_syncRoot)
                    {
                        // A code on both lists updates its custom row here and, with grab
                        // monitoring on, its grab row below.
                        if (IsCustomMonitoring && _customMonitorDic.ContainsKey(snapshot.ProdCode))
                        {
                            _customMonitorDic[snapshot.ProdCode].UpdateMarketInfo(snapshot);
                        }

                        if (IsMonitoring)
                        {
                            if (_monitorDic.ContainsKey(snapshot.ProdCode))
                            {
                                _monitorDic[snapshot.ProdCode].UpdateMarketInfo(snapshot);
                                // A tracked row is updated in place, so each code has at most one
                                // grab row.
                                continue;
                            }

                            // A custom-list code is queued without passing the limit filter in
                            // the quote callback, so the filter is applied again here and every
                            // new row is a stock at or near its limit.
                            if (!snapshot.IsLimitUp(false) && !IsReached(snapshot))
                                continue;

                            // New rows take the current _parameter; later parameter changes reach
                            // them through UpdateCustomParameter.
                            var info = new GrabTradeMonitorInfo(_parameter, snapshot);
                            MonitorInfos.Add(info);
                            _monitorDic.Add(info.StockCode, info);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and the loop goes on to the next snapshot, so one
                    // bad snapshot does not stop the task.
                    UcfContext.LogException(ex);
                }
            }
        }

        /// <summary>
        /// 解析行情列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private ObservableCollection<GrabTradeMonitorInfo> GetCustomMonitorInfo(string list)
        {
            // Reads every alphanumeric token in the text, so commas, semicolons, new lines or any
            // other separator work. Example: "123456,ab,123456;654321" gives tokens 123456, ab,
            // 123456 and 654321. "ab" is dropped for length, and the second 123456 is dropped as a
            // repeat.
            var result = new ObservableCollection<GrabTradeMonitorInfo>();
            var lastCode = new List<System.String>();
            var collection = Regex.Matches(list, "[0-9A-Za-z]+");
            foreach (Match match in collection)
            {
                var stockCode = match.ToString();
                // A token is kept only if it has six characters, appears in _quoteCodes and has a
                // snapshot. lastCode records only codes that produced a row.
                if (stockCode.Length == 6 && !lastCode.Contains(stockCode))
                {
                    QuoteCode quote = _quoteCodes.FirstOrDefault(s => s.ProdCode == stockCode);
                    if (quote != null)
                    {
                        QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(quote.ProdCode, quote.MarketCode);
                        if (snapshot != null)
                        {
                            lastCode.Add(stockCode);
                            result.Add(new GrabTradeMonitorInfo(_parameter, snapshot));
                        }
                    }
                }
            }
            // Rows are built from the current _parameter, so imported or reloaded codes start out
            // as template rows.
            return result;
        }

        /// <summary>
        /// 保存自定义捕捉代码
        /// </summary>
        private void SaveCustomMonitor()
        {
            var allStockCode = string.Empty;
            lock (_syncRoot)
            {
                // Joined with commas under the lock; GetCustomMonitorInfo can read this form back.
                allStockCode = string.Join(",", CustomMonitorInfos.Select(i => i.StockCode).ToList());
            }
            // Written under the same client-based key that LoadCustomMonitor reads.
            Global.UserConfig.SetItem($"{SecuUser.ClientId}_{Constant.TOOL_GRAB_TRADE}", allStockCode);
        }

        /// <summary>
        /// 捕捉
        /// </summary>
        private void Start()
        {
            lock (_syncRoot)
            {
                // Sets the flag before subscribing, so snapshots that arrive right away already
                // pass the callback's mode check.
                IsMonitoring = true;
                if (!IsCustomMonitoring)
                {
                    //订阅局部行情
                    PrivateGrabMonitor();
                }
            }

        }

        /// <summary>
        /// 停止捕捉
        /// </summary>
        private void Stop()
        {
            lock (_syncRoot)
            {
                IsMonitoring = false;
                // Stopping drops all grab rows, so the next Start builds the list again from live
                // snapshots. Custom rows are kept.
                _monitorDic.Clear();
                MonitorInfos.Clear();
                // IsMonitoring was just set false, so this cancels the subscription only when
                // custom mode is off too.
                if (!IsCustomMonitoring && !IsMonitoring)
                {
                    //停止订阅局部行情
                    CancelPrivateGrabMonitor();
                }
            }
        }

        private void CustomStart()
        {
            lock (_syncRoot)
            {
                // Custom rows already exist; starting only lets HandleSnapshot update them and
                // makes sure the subscription is on.
                IsCustomMonitoring = true;

                if (!IsMonitoring)
                {
                    //订阅局部行情   
                    PrivateGrabMonitor();
                }
            }
        }

        private void CustomStop()
        {
            lock (_syncRoot)
            {
                IsCustomMonitoring = false;

                // Cancels only when grab monitoring is also off, as in Stop.
                if (!IsCustomMonitoring && !IsMonitoring)
                {
                    //停止订阅局部行情
                    CancelPrivateGrabMonitor();
                }
            }
        }

        private void CodeInput(GrabTradeMonitorInfo info)
        {
            // A null row or the code that was last published returns early.
            if (info == null || info.StockCode == currentStockCode)
                return;

            currentStockCode = info.StockCode;
            var stockMarketMessage = new StockMarketMessage
            {
                QuoteCode = new QuoteCode(info.StockCode, info.MarketCode),
                EventType = StockMarketEventType.Code,
                GroupId = GroupId
            };

            // Publishes the code with this tool's GroupId, so views in the same group can follow
            // the selection.
            EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Publish(stockMarketMessage);
        }

        private async Task Entrust(GrabTradeMonitorInfo info)
        {
            if (info != null)
            {
                // Tab 0 holds the grab list and tab 1 the custom list. An order is refused when
                // the mode behind the visible tab is off.
                if ((!IsMonitoring && CTabSelectedIndex == 0) || (!IsCustomMonitoring && CTabSelectedIndex == 1))
                {
                    MessageBox.Info("监控已取消！", "提示");
                    return;
                }

                string stockCode = info.StockCode;
                string exchangeType = info.ExchangeType;
                string stockName = info.StockName;
                double entrustPrice = info.EntrustPrice;
                int entrustAmount = info.EntrustAmount;
                // Gives '0' for spot orders and the configured credit buy type for credit orders.
                char entrustType = GetCrdtEntrustType();
                bool hasEntrust = false;

                // Looks for an earlier entrust of the same code in the account in use whose status
                // is one of the characters in "739". The result chooses the dialog title and
                // whether ReEntrustConfirm applies.
                if (UseCredit)
                    hasEntrust = CreUser.TradeData.EntrustDictionary.Values
                            .Count(e => e.StockCode == stockCode && "739".Contains(e.EntrustStatus)) > 0;
                else
                    hasEntrust = SecuUser.TradeData.EntrustDictionary.Values
                            .Count(e => e.StockCode == stockCode && "739".Contains(e.EntrustStatus)) > 0;
                                
                // Example: EntrustConfirm off and ReEntrustConfirm on. A first order for a code is
                // sent with no dialog, but a repeat opens the "already entrusted" confirmation.
                if (_parameter.EntrustConfirm || (_parameter.ReEntrustConfirm && hasEntrust))
                {
                    var entrustTitle = hasEntrust ? "您已委托该证券，重新委托?" : "请确认是否委托?";
                    var entrustInfo = new TradeConfirmInfo
                    {
                        EntrustBS = Bribebex.TradeApi.EntrustBs.Buy,
                        ExchangeType = exchangeType,
                        StockCode = stockCode,
                        StockName = stockName,
                        EntrustPrice = entrustPrice,
                        EntrustProp = "0",
                        EntrustAmount = entrustAmount,
                        EntrustType = entrustType
                    };

                    var viewModel = new EntrustConfirmViewModel
                    {
                        ConfirmTitle = entrustTitle,
                        EntrustInfo = entrustInfo,
                        EntrustAmountContent = "委托金额: "
                    };
                    var dialogResult = WindowManager.ShowDialog(viewModel);
                    // Anything but an explicit OK, including closing the dialog, cancels the
                    // order.
                    if (dialogResult != true)
                        return;
                }

                // Price and amount were read from the row before the dialog, so the order uses the
                // values that were confirmed, not later quote updates.
                Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
                if (UseCredit)
                    reply = await CrdtEntrust(stockCode, exchangeType, entrustPrice, entrustAmount, entrustType);
                else
                    reply = await Entrust(stockCode, exchangeType, entrustPrice, entrustAmount);

                // The result is only shown to the user; the row is not marked or removed.
                if (reply.HasError)
                    MessageBox.Error(reply.ErrorInfo, "错误");
                else
                    MessageBox.Success($"委托成功!合同编号: {GetEntrustNoView(reply.Response.EntrustNo)}", "委托");
            }
        }

        private void Import()
        {
            // Import is refused while custom monitoring is running, because it replaces the whole
            // custom list.
            if (IsCustomMonitoring)
            {
                MessageBox.Info("请在监控开启状态下导入!", "提示");
                return;
            }

            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "(CSV文件)|*.csv" };
                if (openFileDialog.ShowDialog() == true)
                {
                    var path = openFileDialog.FileName;
                    if (path == null)
                        return;

                    // Reads with the system default encoding, and leading whitespace is trimmed
                    // before parsing.
                    var streamReader = new System.IO.StreamReader(path, Encoding.Default);
                    string content = streamReader.ReadToEnd().TrimStart();
                    HandleImport(content);

                    streamReader.Close();
                }
            }
            catch (Exception ex)
            {
                // Read and parse errors are shown in a message box and do not propagate.
                MessageBox.Error(ex.Message, "错误");
            }
        }

        private void Export()
        {
            // Writes a one-column table headed 代码 to AutoGrab.csv through
            // FileHelper.ExportCSVFile, with a relative file name.
            DataTable table = new DataTable();
            // 标题
            table.Columns.Add("代码", typeof(System.String));
            table.Rows.Add(new object[] {":="});
            table.Rows.Add(new object[] {":="});
            table.Rows.Add(new object[] {":="});
            table.Rows.Add(new object[] {":="});

            var path = "AutoGrab.csv";
            FileHelper.ExportCSVFile(table, path, false);
        }

        private void AddCustom()
        {
            try
            {
                // Returns quietly unless the typed code matches the resolved QuoteCode, so a
                // partly typed or unresolved code adds nothing.
                if (QuoteCode == null || StockCode != QuoteCode.ProdCode)
                    return;

                // The duplicate check comes first because Dictionary.Add would throw on a repeated
                // key.
                if (_customMonitorDic.ContainsKey(QuoteCode.ProdCode))
                {
                    MessageBox.Info("已添加该代码！", "提示");
                    return;
                }

                var quoteSnapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
                if (quoteSnapshot == null)
                {
                    MessageBox.Info("未找到行情对象！", "提示");
                    return;
                }

                lock (_syncRoot)
                {
                    // The new row starts from the template parameters; ModifyCustom can later give
                    // it its own values.
                    var info = new GrabTradeMonitorInfo(_parameter, quoteSnapshot);
                    CustomMonitorInfos.Add(info);
                    _customMonitorDic.Add(info.StockCode, info);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
            }
        }

        private void ModifyCustom(GrabTradeMonitorInfo info)
        {
            if (info == null)
                return;

            // The dialog opens in modify mode with the row's own values, and false for the
            // monitoring flag.
            var viewModel = new GrabTradeConfigViewModel(_parameter, false)
            {
                IsModify = true,
                UseTemplate = info.UseTemplate,
                EntrustBalance = info.EntrustBalance,
                EntrustHandicap = info.EntrustHandicap,
                HandicapOffset = info.HandicapOffset
            };

            var dialogResult = WindowManager.ShowDialog(viewModel);
            if (dialogResult == true)
            {
                // Choosing the template resets the row to the global parameters. Otherwise the
                // dialog values are stored, with an empty offset taken as 0.
                if (viewModel.UseTemplate)
                {
                    info.UpdateParameterInfo(_parameter);
                }
                else
                {
                    info.SetCustomParameter(viewModel.EntrustBalance, viewModel.EntrustHandicap, viewModel.HandicapOffset ?? 0);
                }
            }
        }

        private void DeleteCustom(GrabTradeMonitorInfo info)
        {
            if (info != null)
            {
                lock (_syncRoot)
                {
                    // Removes the row from both the dictionary and the list under the lock, so
                    // HandleSnapshot cannot update a row that is half removed.
                    _customMonitorDic.Remove(info.StockCode);
                    CustomMonitorInfos.Remove(info);
                }
            }

        }

        private void HandleImport(string content)
        {
             // IsReady stays false for the whole import and is set back to true on every return
             // path.
             IsReady = false;

            if (string.IsNullOrEmpty(content))
            {
                MessageBox.Error("未发现导入的数据!", "错误");
                IsReady = true;
                return;
            }

            // Codes that are not six characters, repeated, unknown or without a snapshot are
            // dropped, so a non-empty file can still give no rows.
            var infos = GetCustomMonitorInfo(content);
            if (infos.Count == 0)
            {
                MessageBox.Error("未发现导入的数据!", "错误");
                IsReady = true;
                return;
            }

            var confirmResult = MessageBox.Confirm("确认导入证券代码?", "导入确认");
            if (confirmResult == MessageBoxResult.Yes)
            {
                {
                    // On confirmation the custom list is replaced, not merged, and the dictionary
                    // is rebuilt from it; declining keeps the old list.
                    CustomMonitorInfos = infos;
                    _customMonitorDic.Clear();
                    foreach (var info in CustomMonitorInfos)
                    {
                       _customMonitorDic.Add(info.StockCode, info);
                    }
                    MessageBox.Info($"成功导入{infos.Count}个证券代码!", "提示");
                }
            }
            IsReady = true;
        }

        private bool CheckCreditUser()
        {
            // UserType.None means no further login is needed, and the check passes at once.
            var reply = LoginHelper.CheckUser(UserType.Credit);
            if (reply != UserType.None)
            {
                var needUserMessage = new NeedUserMessage
                {
                    UserType = reply
                };
                // IsSuccess is read right after Publish, so the result is whatever a subscriber
                // set during Publish; if none sets it, the message's default value is returned.
                EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(needUserMessage);
                return needUserMessage.IsSuccess;
            }

            return true;
        }

        private char GetCrdtEntrustType()
        {
            var crdtType = '0';
            
            // Only the buy type is returned, because every order placed here is a buy.
            if (UseCredit)
            {
                crdtType = _parameter.CrdtBuyEntrustType;
            }
            return crdtType;
        }

        private bool IsReached(QuoteSnapshot snapshot)
        {
            // The two Shenzhen boards (told by the code's segment, as the quote adapter's boards are) use
            // GEMUpDownPercent (default 0.18); all other markets use UpDownPercent (default 0.08), and
            // TriggerOperator.GreatEqual counts the threshold itself as reached.
            if (snapshot.MarketCode == "XSHE" && new[] { "002", "300", "301" }.Any(snapshot.ProdCode.StartsWith))
            {
                return snapshot.IsReachedLimit((decimal)_parameter.GEMUpDownPercent, TriggerOperator.GreatEqual);
            }
            else
            {
                return snapshot.IsReachedLimit((decimal)_parameter.UpDownPercent, TriggerOperator.GreatEqual);
            }
        }
        /// <summary>
        /// 委托买入
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <returns></returns>
        private async Task<Reply<EntrustResponse>> Entrust(string stockCode, string exchangeType, double entrustPrice, int entrustAmount)
        {
            // Spot buy through the spot user, with entrust way and station taken from that user
            // and the menu ids.
            var request = new EntrustRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = entrustAmount,
                EntrustBs = Bribebex.TradeApi.EntrustBs.Buy,
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(SecuUser)
            };
            var reply = await SecuUser.Api.Entrust(request);
            return reply;
        }

        /// <summary>
        /// 融资买入
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="entrustType"></param>
        /// <returns></returns>
        private async Task<Reply<EntrustResponse>> CrdtEntrust(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustType)
        {
            // Credit buy through the credit user, using the credit user's asset property; the
            // confirm-and-report setting is sent as '1' or '0'.
            var request = new MarginEntrustRequest(CreUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustAmount = entrustAmount,
                EntrustPrice = entrustPrice,
                EntrustBs = '1',//融资买入
                EntrustProp = "0",
                EntrustType = entrustType,
                AssetProp = CreUser.AssetProp,      
                RegisteSureFlag = SettingService.Read<bool>(Constant.CONFIRM_AND_REPORT) ? '1' : '0',
                PtEntrustSrc = TradeMenuId
            };
            // The reply goes back to Entrust, which shows it to the user.
            var reply = await CreUser.Api.MarginEntrust(request);
            return reply;
        }
        #endregion
    }
}
