/*
 * Margin-account security order panel, exported through MEF as a plugin and built on
 * MarginEntrustPanel. New orders default to side '2'. The buyable amount comes from a max-entrust
 * query. Orders go out either through the base single-order path or as a batch after the quantity
 * is split. A manual order can be confirmed in a modal dialog. Basket RPA messages load their
 * order into the panel and show a reusable non-modal confirmation window, tracked in
 * _rpaConfirmWindow. After a successful entrust the panel publishes a CrdtEntrustedMessage
 * carrying its group id.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using static System.String;

#endregion

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a fresh instance for each import, so every panel keeps its own RPA
    /// window and view model.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SecurityTradePanelViewModel", typeof (IPlugin))]
    public class SecurityTradePanelViewModel : MarginEntrustPanel
    {
        /// <summary>
        /// Null whenever no RPA window exists; the Closed handler resets it, and otherwise the same
        /// window is hidden and shown again.
        /// </summary>
        private Window _rpaConfirmWindow;
        /// <summary>
        /// One view model, created with IsRPA set, is refilled on every basket message rather than
        /// recreated.
        /// </summary>
        private MarginEntrustConfirmViewModel _rpaConfirmViewModel;

        #region 属性

        /// <summary>
        /// The appropriateness check is skipped for sales-department and trader-manager nodes of
        /// CreUser, and applies to all other node types.
        /// </summary>
        protected override bool NeedCheckAppropriate
        {
            get
            {
                return CreUser.NodeType != NodeType.NodeType_SalesDept &&
                       CreUser.NodeType != NodeType.NodeType_TraderManagerDept;
            }
        }

        /// <summary>
        /// 是否显示证券时间
        /// </summary>
        public bool IsShowSecurityTime
        {
            get { return GetValue(() => IsShowSecurityTime); }
            set { SetValue(() => IsShowSecurityTime, value); }
        }

        #endregion

        /// <summary>
        /// 构造证券交易类
        /// </summary>
        public SecurityTradePanelViewModel()
        {
            _rpaConfirmViewModel = new MarginEntrustConfirmViewModel();
            _rpaConfirmViewModel.IsRPA = true;
            // Read once at construction, so a later change to the stored setting does not reach an
            // existing panel.
            IsShowSecurityTime = SettingService.Read<bool>("IsShowSecurityTime");
        }

        /// <summary>
        ///     初始化一些默认数据
        /// </summary>
        protected override void InitialValues()
        {
            base.InitialValues();
            // New orders start as side '2', entrust type '7', and the plain property "0" (the base
            // panel's default).
            EntrustBS = '2';
            EntrustProp = Constant.DICT_ENTRUST_PROP_0;
            EntrustType = '7';
        }

        /// <summary>
        ///     设置可买数（根据委托价格）
        /// </summary>
        /// <returns>任务</returns>
        protected override async Task UpdateEnableAmount()
        {
            // Without a quote or with a null or zero price there is nothing to size, so the amount
            // is cleared instead of querying.
            if (QuoteCode != null && EntrustPrice != null && EntrustPrice != 0)
            {
                var reply = await QueryMaxEntrustAmount();
                // A failed query clears the amount rather than leaving a value computed for an
                // earlier price.
                if (reply.HasError)
                {
                    EnableAmount = null;
                }
                else
                {
                    EnableAmount = reply.Response.EnableBuyAmount;
                }
            }
            else
            {
                EnableAmount = null;
            }
        }

        protected override void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            base.UpdateQuoteCode(message.QuoteCode);
        }

        /// <summary>
        ///     下单
        /// </summary>
        /// <returns>下单应答</returns>
        protected override async Task<Reply> Entrust()
        {
            // Accounts without credit split support, and unsplit orders without auto-split, go
            // through the base single-order path.
            if (!IsSupportCreditEntrustSplit)
            {
                var reply = await base.Entrust();
                return reply;
            }

            // isAutoSplit forces splitting even when SplitType is NoSplit.
            if (SplitType == SplitTypeEnum.NoSplit && !isAutoSplit)
            {
                var reply = await base.Entrust();
                return reply;
            }

            // EntrustAmount.Value throws if the amount is null, so splitting needs an entered
            // quantity.
            var splitParameter = new SplitParameter
            {
                SplitType = SplitType, //拆单类型
                SplitMode = SplitModeEnum.MarginSplit, //拆单方式(系统拆单/不拆单)
                StockType = StockType, //证券类型
                ExchangeType = ExchangeType, //交易市场
                EntrustProp = EntrustProp, //委托属性
                EntrustAmount = EntrustAmount.Value, //委托数量
                IsSplitCountLimt = true, //是否需要限制拆单数量
                NodeType = CurrentUser.NodeType, //节点类型
            };
            // Balance-based split types also need the order balance (0 when unset) and a split
            // price, computed from the entered or default price.
            if (TradeHelper.IsBalanceSplit(SplitType))
            {
                splitParameter.EntrustBalance = EntrustBalance ?? 0;
                splitParameter.SplitPrice = TradeHelper.GetSplitPrice(StockCode, ExchangeType,
                    EntrustPrice ?? DefaultEntrustPrice, EntrustProp, EntrustBS);
            }

            var splitAmounts = TradeHelper.GetSplitAmountList(splitParameter);
            // The limit is read fresh on every order, so setting changes apply immediately.
            var maxSplitCount = SettingService.Read<int>("Maximum_Split_Count");
            // An empty split list, or one longer than the limit, returns an error reply and sends
            // nothing.
            if (splitAmounts.Count == 0)
            {
                var errorReply = new Reply();
                errorReply.SetError("拆单信息错误:未找到可委托的证券数量");
                return errorReply;
            }

            if (splitAmounts.Count > maxSplitCount)
            {
                var errorReply = new Reply();
                errorReply.SetError("拆单信息错误:拆单数量超过最大设置拆单数量");
                return errorReply;
            }

            // Requests differ only in quantity: split amounts 500, 500, 200 produce three requests
            // that share every other field.
            var requests = splitAmounts.Select(CreateEntrustRequest).ToList();
            var batchReply = await CreUser.BatchEntrust(requests);
            return batchReply;
        }

        /// <summary>
        ///     更新委托成功后查询要相关的消息
        ///     子类实现
        /// </summary>
        protected override void UpdateEntrustQueryInfo()
        {
            // Source lets subscribers see which panel placed the order.
            var message = new CrdtEntrustedMessage {
                GroupId = GroupId,
                Source = this
            };
            EventAggregator.GetEvent<PubSubEvent<CrdtEntrustedMessage>>().Publish(message);
        }

        #region 注册消息

        /// <summary>
        ///     注册相关消息
        ///     子类如果需要在激活的得时候处理消息必须重写此方法
        ///     在此方法里面注册, 禁止在构造函数里面注册
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Only basket messages whose SubTabName equals "SecurityTradePanelViewModel" reach
            // this panel.
            EventAggregator.GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>().Subscribe(OnBasketEntrustRpaMessage,
                msg => msg.SubTabName == nameof(SecurityTradePanelViewModel));
            SubscribeMessage<WindowRPAMessage>(OnWindowRpaMessage);
        }

        #endregion

        #region 委托确认

        /// <summary>
        /// Modal confirmation for a manual order; a null price falls back to DefaultEntrustPrice
        /// and a null amount shows 0.
        /// </summary>
        protected override bool ConfirmEntrust()
        {
            var confirmViewModel = new MarginEntrustConfirmViewModel
            {
                // 显示参数
                EntrustBS = EntrustBS,
                ExchangeType = ExchangeType,
                StockCode = QuoteCode.ProdCode,
                EntrustProp = EntrustProp,
                StockName = StockName,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustType = EntrustType,
                StockType = StockType, 
                IsRegistration = IsRegistration,
                IsShowBondRiskNotice = IsShowBondRiskNotice, 
                BondRiskNotice = BondRiskNotice
            };

            var result = WindowManager.ShowDialog(confirmViewModel);
            // ShowDialog returns a nullable bool, so a closed or cancelled dialog (null or false)
            // means not confirmed.
            var confirmed = result == true;
            return confirmed;
        }

        #endregion

        #region 拆单设置

        public ICommand SplitSettingCommand
        {
            // Each read builds a new DelegateCommand.
            get { var command = new DelegateCommand(OpenSplitSetting); return command; }
        }

        private void OpenSplitSetting()
        {
            var settingScreen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
            var menuMessage = new SettingMenuSelectMessage
            {
                IsParentMenu = false,
                SelectMeunName = "证券拆单"
            };
            // Published before the modal call so the settings screen can select the split page;
            // ShowDialog blocks until the screen closes.
            EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(menuMessage);
            WindowManager.ShowDialog(settingScreen);
        }

        #endregion

        #region Method

        /// <summary>
        /// Does nothing when no RPA window exists; otherwise the hide is marshalled to the UI
        /// thread.
        /// </summary>
        private void HideRpaConfirmWindow()
        {
            if (_rpaConfirmWindow != null)
            {
                Execute.OnUIThread(DoHideRpaConfirmWindow);
            }
        }

        /// <summary>
        /// Loads the message's stock, property, amount and price into the panel; when
        /// NeedConfirmEntrust is false nothing is shown.
        /// </summary>
        private void ShowRpaConfirm(BasketEntrustRAPMeaasge message)
        {
            var quoteCode = new QuoteCode(message.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(message.ExchangeType));
            UpdateQuoteCode(quoteCode);
            StockCode = message.StockCode;
            EntrustProp = message.EntrustProp;
            EntrustAmount = message.EntrustAmount;
            EntrustPrice = message.EntrustPrice;
            if (NeedConfirmEntrust)
            {
                // Side is fixed at '2' here, whatever the panel's own EntrustBS holds.
                _rpaConfirmViewModel.EntrustBS = '2';
                _rpaConfirmViewModel.ExchangeType = ExchangeType;
                _rpaConfirmViewModel.StockCode = QuoteCode.ProdCode;
                _rpaConfirmViewModel.EntrustProp = EntrustProp;
                _rpaConfirmViewModel.StockName = StockName;
                _rpaConfirmViewModel.EntrustPrice = EntrustPrice ?? DefaultEntrustPrice;
                _rpaConfirmViewModel.EntrustAmount = EntrustAmount ?? 0;
                _rpaConfirmViewModel.EntrustType = EntrustType;
                _rpaConfirmViewModel.StockType = StockType;
                // The first message creates the window. Closing it clears the field, so the next
                // message creates a new one. A hidden window is shown again on the UI thread.
                if (_rpaConfirmWindow == null)
                {
                    _rpaConfirmWindow = WindowManager.ShowWindow(_rpaConfirmViewModel);
                    _rpaConfirmWindow.Closed += (sender, args) => _rpaConfirmWindow = null;
                }
                else
                {
                    Execute.OnUIThread(DoShowRpaConfirmWindow);
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Builds one order for a single split quantity, copying every other field from the panel's
        /// current state.
        /// </summary>
        private MarginEntrustRequest CreateEntrustRequest(int singleEntrustAmount)
        {
            var request = new MarginEntrustRequest(CreUser)
            {
                /// 交易市场
                ExchangeType = ExchangeType,
                /// 证券代码
                StockCode = QuoteCode.ProdCode,
                /// 委托数量
                EntrustAmount = singleEntrustAmount,
                /// 委托价格
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustBs = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustType = EntrustType,
                AssetProp = CreUser.AssetProp,
                RegisteSureFlag = RegisteFlag,
                CompactId = CompactId,
                CashGroupProp = CashGroupProp ? '2' : '1',
                PtEntrustSrc = TradeMenuId
            };

            return request;
        }

        #endregion

        #region 系统消息处理

        private void OnBasketEntrustRpaMessage(BasketEntrustRAPMeaasge message)
        {
            // Hiding first means a window left from an earlier message is refreshed with the new
            // order instead of lingering.
            HideRpaConfirmWindow();
            ShowRpaConfirm(message);
        }

        private void OnWindowRpaMessage(WindowRPAMessage message)
        {
            // An IsRunRPA of zero or below hides any open RPA window; positive values leave it as
            // it is.
            if (message.IsRunRPA <= 0)
            {
                HideRpaConfirmWindow();
            }
        }

        #endregion

        /// <summary>
        /// Runs on the UI thread, queued through Execute.OnUIThread by HideRpaConfirmWindow.
        /// </summary>
        private void DoHideRpaConfirmWindow()
        {
            _rpaConfirmWindow.Hide();
        }

        private void DoShowRpaConfirmWindow()
        {
            _rpaConfirmWindow.Show();
        }
    }
}
