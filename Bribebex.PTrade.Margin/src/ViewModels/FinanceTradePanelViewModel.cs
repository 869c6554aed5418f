/*
 * Serves a financing (margin) buy panel. It sets buy-side order defaults, looks up the maximum
 * buyable amount for the current code and price, and sends orders either as one request or as a
 * batch of split requests. Before sending, it shows a confirmation dialog that holds its own copy
 * of the order fields. Basket/RPA messages addressed to this panel fill the order fields and show
 * one shared, non-modal confirmation window. That window and its view model are created once and
 * then hidden and shown again for later messages.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure.Helper;


namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 两融交易面板
    /// </summary>
    [Export("FinanceTradePanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FinanceTradePanelViewModel : MarginEntrustPanel
    {

        /// <summary>
        /// 初始化默认值
        /// </summary>
        protected override void InitialValues()
        {
            // The base defaults are applied first, so the four values set below override anything
            // the base sets for the same fields.
            base.InitialValues();
            EntrustBS = '1';
            EntrustProp = "6";
            EntrustType = '6';
        }


        /// <summary>
        /// 根据产品代码和委托价格自动查询可买数量
        /// </summary>
        /// <returns></returns>
        protected override async Task UpdateEnableAmount()
        {
            // A null price counts as 0, so a missing or zero price skips the query and clears the
            // amount instead of asking for a limit at no price.
            if (QuoteCode != null && (EntrustPrice ?? 0d) != 0)
            {
                var resp = await QueryMaxEntrustAmount();
                // On a failed query the amount is cleared rather than left as is, so an old figure
                // is not shown for a new code or price.
                EnableAmount = resp.HasError ? null : resp.Response.EnableBuyAmount;
            }
            else
            {
                EnableAmount = null;
            }
        }

        /// <summary>
        /// 处理持仓双击消息
        /// </summary>
        /// <param name="message"></param>
        protected override void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            UpdateQuoteCode(message.QuoteCode);
        }


        protected override async Task<Reply> Entrust()
        {
            // Orders are split only when the account supports credit splitting and either a split
            // type is chosen or auto-split is on. Every other case sends a single order through
            // the base implementation.
            if (IsSupportCreditEntrustSplit && (SplitType != SplitTypeEnum.NoSplit || isAutoSplit))
            {
                SplitParameter p = new SplitParameter
                {
                    SplitType = SplitType,
                    SplitMode = SplitModeEnum.MarginSplit,
                    StockType = StockType,
                    ExchangeType = ExchangeType,
                    EntrustAmount = (int)EntrustAmount,
                    EntrustProp = EntrustProp,
                    IsSplitCountLimt = true,
                    NodeType = CurrentUser.NodeType
                };

                // Only balance-based split types need the money amount and a split price. The
                // price falls back to DefaultEntrustPrice when none is entered.
                if(TradeHelper.IsBalanceSplit(SplitType))
                {
                    p.EntrustBalance = EntrustBalance ?? 0d;
                    p.SplitPrice = TradeHelper.GetSplitPrice(StockCode, ExchangeType, EntrustPrice ?? DefaultEntrustPrice, EntrustProp, EntrustBS);
                }

                var splitAmountList = TradeHelper.GetSplitAmountList(p);

                // The limit is read from settings on each call, so a changed setting applies to
                // the next order.
                var splitNum = SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT);

                // An empty split list means the amount could not be divided. An error Reply is
                // returned and nothing is sent.
                if (splitAmountList.Count == 0)
                {
                    var result = new Reply();
                    result.SetError("该委托金额过小，拆单无法进行，请修改拆单方式。");
                    return result;
                }

                // For example, with a configured limit of 10 and a split result of 12 pieces, the
                // order is rejected and no request is sent.
                if (splitAmountList.Count > splitNum)
                {
                    var result = new Reply();
                    result.SetError("该委托金额拆分拆单个数超过配置拆单最大个数，请修改拆单方式。");
                    return result;
                }

                // Each split amount becomes one request whose other fields are all the same, and
                // the whole list goes out in one BatchEntrust call.
                var reqs = splitAmountList.Select(GetRequestByAmount).ToList();

                return await CreUser.BatchEntrust(reqs);
            }
            else
            {
                return await base.Entrust();
            }
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // The filter on SubTabName means this panel only handles basket messages addressed to
            // it by its export name.
            EventAggregator.GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>().Subscribe(HandleRPABasketEntrustMeaasge, msg => msg.SubTabName == "FinanceTradePanelViewModel");
            SubscribeMessage<WindowRPAMessage>(HafleWindowRPAMessage);
        }

        /// <summary>
        /// 为了适应篮子交易和RPA交易
        /// </summary>
        /// <returns></returns>
        protected override bool ConfirmEntrust()
        {
            //点击委托时显示的确认委托弹窗
            var confirmModel = new MarginEntrustConfirmViewModel
            {
                //为防止页面更新引起的竞争,存储单独存一份参数
                EntrustBS = this.EntrustBS,
                ExchangeType = this.ExchangeType,
                StockCode = this.QuoteCode.ProdCode,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustProp = EntrustProp,
                EntrustType = EntrustType,
                StockName = this.StockName,
                StockType = StockType,
                IsRegistration = IsRegistration,
                IsShowBondRiskNotice = IsShowBondRiskNotice,
                BondRiskNotice = BondRiskNotice,
            };
            // ShowDialog returns a nullable bool, so a closed or cancelled dialog (null or false)
            // counts as not confirmed.
            return WindowManager.ShowDialog(confirmModel) == true;
        }



        /// <summary>
        /// 拆单设置命令
        /// </summary>
        public ICommand SplitSettingCommand
        {
            get
            {
                // A new command object is built on each read of the property.
                return new DelegateCommand(() =>
                {
                    IScreen viewModel = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                    var result = new SettingMenuSelectMessage
                    {
                        IsParentMenu = false,
                        SelectMeunName = "settingOrderSplitView"
                    };
                    // The message naming the split settings page is published before the settings
                    // dialog opens, and the dialog is modal.
                    EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(result);
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        /************************以下为rpa部分*************************/
        MarginEntrustConfirmViewModel entrustConfirmViewModel;
        /// <summary>
        /// Created on the first RPA confirmation and reused afterwards: it is hidden and shown
        /// again, never created twice.
        /// </summary>
        private Window confirmEntrustWindow = null;

        //兼容线上和线下
        private void HideConfirmEntrustWindow()
        {
            if (confirmEntrustWindow != null)
            {
                // WPF windows may only be touched on their dispatcher thread, so Hide is routed
                // through Execute.OnUIThread.
                Execute.OnUIThread(confirmEntrustWindow.Hide);
            }
        }
        //随着交易页面的筛选界面进行更新
        private void HandleRPABasketEntrustMeaasge(BasketEntrustRAPMeaasge message)
        {
            // Any confirmation left from an earlier basket message is hidden before the fields are
            // refilled for the new one.
            HideConfirmEntrustWindow();
            UpdateBasketRPA(message);
        }
        private void HafleWindowRPAMessage(WindowRPAMessage msg)
        {
            // A value of zero or less hides the confirmation window. Positive values leave it as
            // it is.
            if (msg.IsRunRPA <= 0)
                HideConfirmEntrustWindow();
        }

        public FinanceTradePanelViewModel()
        {
            // One confirmation view model, flagged as RPA, is kept for the panel's lifetime. Its
            // fields are overwritten for each basket message.
            entrustConfirmViewModel = new MarginEntrustConfirmViewModel() { IsRPA = true };
        }

        private void UpdateBasketRPA(BasketEntrustRAPMeaasge message)
        {
            // 根据rap_Message 的交易代码获取产品代码
            var code = new QuoteCode(message.StockCode, message.ExchangeType.ExchangeTypeToMarketCode());
            // 更新产品代码，并更新关联数据，参考：UpdateStockByStockCode
            UpdateQuoteCode(code);

            // These fields are assigned after UpdateQuoteCode, so the values from the message are
            // the ones left in place.
            StockCode = message.StockCode;
            EntrustProp = message.EntrustProp;
            EntrustAmount = message.EntrustAmount; //此处已经乘以100
            EntrustPrice = message.EntrustPrice;         

            // The shared view model gets a fixed buy flag of '1' and copies the remaining fields
            // from the panel as it stands after the message.
            if (NeedConfirmEntrust)
            {
                //RPA部分的弹窗准备
                entrustConfirmViewModel.EntrustBS = '1';
                entrustConfirmViewModel.ExchangeType = ExchangeType;
                entrustConfirmViewModel.StockCode = QuoteCode.ProdCode;
                entrustConfirmViewModel.EntrustPrice = EntrustPrice ?? DefaultEntrustPrice;
                entrustConfirmViewModel.EntrustAmount = EntrustAmount ?? 0;
                entrustConfirmViewModel.EntrustProp = EntrustProp;
                entrustConfirmViewModel.EntrustType = EntrustType;
                entrustConfirmViewModel.StockName = StockName;
                entrustConfirmViewModel.StockType = StockType;
                // The first confirmation creates the window with ShowWindow. Later ones show the
                // same window again on the UI thread.
                if (confirmEntrustWindow == null)
                {
                    confirmEntrustWindow = WindowManager.ShowWindow(entrustConfirmViewModel);
                }
                else
                {
                    Execute.OnUIThread(confirmEntrustWindow.Show);
                }
            }
        }

        /// <summary>
        /// 获取批量委托请求集合
        /// </summary>
        /// <param name="amount">委托数量</param>
        /// <returns></returns>
        private MarginEntrustRequest GetRequestByAmount(int amount)
        {
            // Only the amount differs between the split requests. CashGroupProp maps true to '2'
            // and false to '1', and the menu id is passed as the order source.
            return new MarginEntrustRequest(CreUser)
            {
                ExchangeType = ExchangeType,
                StockCode = QuoteCode.ProdCode,
                EntrustAmount = amount,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustBs = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustType = EntrustType,
                AssetProp = CreUser.AssetProp,
                RegisteSureFlag = RegisteFlag,
                CompactId = CompactId,
                CashGroupProp = CashGroupProp ? '2' : '1',
                PtEntrustSrc = this.TradeMenuId
            };
        }
    }
}
