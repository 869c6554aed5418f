/*
 * A margin trading entry panel built on MarginEntrustPanel that places collateral buy and sell
 * orders by overriding the base panel's hooks for start values, the enable-amount query, the
 * price-limit check, the buy/sell fix-up and the confirmation dialog. When credit order splitting
 * is active, Entrust breaks one order into several amounts and submits them as a single batch. The
 * panel also takes RPA basket messages for one sub-tab, copies their order fields into itself and
 * shows a confirmation window that it keeps and reuses. It hides that window when an RPA run
 * message reports a run count of zero or less.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import of this plugin its own panel, so each instance has its
    /// own RPA window and confirmation view model.
    /// </summary>
    [Export("CollateraTradePanelViewModel", typeof (IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CollateraTradePanelViewModel : MarginEntrustPanel
    {
        #region 变量

        /// <summary>
        /// Stays null until the first RPA message that needs confirmation. After that the same
        /// window is shown and hidden rather than recreated.
        /// </summary>
        private Window _rpaConfirmWindow = null;
        private MarginEntrustConfirmViewModel _rpaEntrustConfirmViewModel;

        #endregion

        public CollateraTradePanelViewModel()
        {
            // A single RPA confirmation view model is created here and reused. Each RPA message
            // overwrites its fields before the window is shown.
            _rpaEntrustConfirmViewModel = new MarginEntrustConfirmViewModel {IsRPA = true};
        }

        #region 对外方法

        protected override void InitialValues()
        {
            // The base runs first so that the assignments below are the last ones made.
            base.InitialValues();
            // The panel starts as a buy with EntrustType '9' and the plain limit property "0".
            EntrustProp = Constant.DICT_ENTRUST_PROP_0;
            EntrustType = '9';
            EntrustBS = '1';
        }

        protected override async Task UpdateEnableAmount()
        {
            // Only a zero price clears the amount here. A null price passes this check and reaches
            // the query.
            if (QuoteCode == null || EntrustPrice == 0)
            {
                EnableAmount = null;
                return;
            }
            var reply = await QueryMaxEntrustAmount();
            if (reply.HasError)
            {
                EnableAmount = null;
                return;
            }
            if (EntrustBS == '1')
            {
                // For ZJZH nodes, a buy amount at or above the per-order cap from GetAmountMax is
                // replaced by the estimate from available balance in GetEnableAmount.
                if (CreUser.NodeType == NodeType.ZJZH && IsFullAmount(reply.Response.EnableBuyAmount))
                {
                    EnableAmount = GetEnableAmount();
                }
                else
                {
                    EnableAmount = reply.Response.EnableBuyAmount;
                }
            }
            else
            {
                EnableAmount = reply.Response.EnableAmount;
            }
        }

        /// <summary>
        /// This is async void, so the caller does not wait for the re-query. It re-queries because
        /// the entrust property changes both the cap and the price used in GetEnableAmount.
        /// </summary>
        protected override async void OnEntrustPropChanged()
        {
            base.OnEntrustPropChanged();
            await UpdateEnableAmount();
        }

        protected override async Task<Reply> Entrust()
        {
            // The base single-order path is used when splitting is unsupported, or when no split
            // type is chosen and auto-split is off.
            if (IsSupportCreditEntrustSplit == false)
            {
                return await base.Entrust();
            }
            if (SplitType == SplitTypeEnum.NoSplit && isAutoSplit == false)
            {
                return await base.Entrust();
            }
            // 拆分参数
            var parameter = new SplitParameter
            {
                SplitType = SplitType,
                SplitMode = SplitModeEnum.MarginSplit,
                StockType = StockType,
                ExchangeType = ExchangeType,
                EntrustProp = EntrustProp,
                EntrustAmount = (int) EntrustAmount,
                IsSplitCountLimt = true,
                NodeType = CurrentUser.NodeType
                ,
            };
            // Balance-based splits also need the money amount and a split price derived from the
            // current price, property and direction.
            if (TradeHelper.IsBalanceSplit(SplitType))
            {
                parameter.EntrustBalance = EntrustBalance ?? 0;
                parameter.SplitPrice = TradeHelper.GetSplitPrice(StockCode, ExchangeType, EntrustPrice ?? DefaultEntrustPrice, EntrustProp, EntrustBS);
            }
            var amountList = TradeHelper.GetSplitAmountList(parameter);     // 被拆分的数量列表
            var maxCount = SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT);
            // An empty list means no split fits the limit. A list longer than the SPLIT_TOP_LIMIT
            // setting is also rejected; with a limit of 5, six pieces fail. In both cases nothing
            // is sent.
            if (amountList.Count == 0)
            {
                var reply = new Reply();
                reply.SetError("在所设置最大拆单数范围内无法拆分");
                return reply;
            }
            else if (amountList.Count > maxCount)
            {
                var reply = new Reply();
                reply.SetError("拆分数量超出所设置最大拆单数，请调整");
                return reply;
            }
            // Each split amount becomes one request. Every other field is shared, and the
            // CashGroupProp flag maps true to '2' and false to '1'.
            var requests = amountList.Select(amount =>
            {
                var request = new MarginEntrustRequest(CreUser)
                {
                    ExchangeType = ExchangeType,
                    StockCode = QuoteCode.ProdCode,
                    EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                    EntrustAmount = amount,
                    EntrustBs = EntrustBS,
                    EntrustProp = EntrustProp,
                    EntrustType = EntrustType,
                    AssetProp = CreUser.AssetProp,
                    RegisteSureFlag = RegisteFlag,
                    CompactId = CompactId,
                    CashGroupProp = CashGroupProp ? '2' : '1',
                    PtEntrustSrc = TradeMenuId,
                    RiskSignNo = RiskSignNo
                };
                return request;
            }).ToList();
            // The whole list goes out in one batch call, and its single reply becomes the result
            // of Entrust.
            var result = await CreUser.BatchEntrust(requests);
            return result;
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            EventAggregator.GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>().Subscribe(msg =>
            {
                // Any open RPA confirmation is hidden before the panel fields are overwritten by
                // the new message.
                if (_rpaConfirmWindow != null)
                {
                    Execute.OnUIThread(() => _rpaConfirmWindow.Hide());
                }
                // 处理RPA
                EntrustBS = msg.EntrustBS;
                // The quote code is built from the message's exchange type converted to a market
                // code. It must be set before QuoteCode.ProdCode is read for the confirmation
                // below.
                var quotecode = new QuoteCode(msg.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(msg.ExchangeType));
                UpdateQuoteCode(quotecode);
                StockCode = msg.StockCode;
                EntrustProp = msg.EntrustProp;
                EntrustAmount = msg.EntrustAmount;
                EntrustPrice = msg.EntrustPrice;
                // Without confirmation the handler stops after filling the panel and does not
                // submit the order itself.
                if (!NeedConfirmEntrust)
                {
                    return;
                }
                _rpaEntrustConfirmViewModel.EntrustBS = EntrustBS;
                _rpaEntrustConfirmViewModel.ExchangeType = ExchangeType;
                _rpaEntrustConfirmViewModel.StockCode = QuoteCode.ProdCode;
                _rpaEntrustConfirmViewModel.EntrustProp = EntrustProp;
                _rpaEntrustConfirmViewModel.StockName = StockName;
                _rpaEntrustConfirmViewModel.EntrustPrice = EntrustPrice ?? DefaultEntrustPrice;
                _rpaEntrustConfirmViewModel.EntrustAmount = EntrustAmount ?? 0;
                _rpaEntrustConfirmViewModel.EntrustType = EntrustType;
                _rpaEntrustConfirmViewModel.StockType = StockType;
                // Once created, the window is only re-shown on the UI thread with the refreshed
                // view model.
                if (_rpaConfirmWindow != null)
                {
                    Execute.OnUIThread(()=> _rpaConfirmWindow.Show());
                    return;
                }
                _rpaConfirmWindow = WindowManager.ShowWindow(_rpaEntrustConfirmViewModel);
            }, msg => msg.SubTabName == "基本券");
            SubscribeMessage<WindowRPAMessage>(m =>
            {
                // A run count of zero or less hides the RPA confirmation if it was ever created.
                if (m.IsRunRPA <= 0 && _rpaConfirmWindow != null)
                {
                    Execute.OnUIThread(() => _rpaConfirmWindow.Hide());
                }
            });
        }

        /// <summary>
        /// For the two credit stock types checked here, a sell ('2') is forced back to a buy ('1').
        /// All other types keep their direction.
        /// </summary>
        protected override void SetEntrustBS()
        {
            if (StockType == Constant.STOCKTYPE_GREEMON_CREDIT && EntrustBS == '2')
            {
                EntrustBS = '1';
            }
            if (StockType == Constant.STOCKTYPE_GREEMON_OPPOSITERONG && EntrustBS == '2')
            {
                EntrustBS = '1';
            }
        }

        protected override bool CheckUpDownPrice()
        {
            // 查询委托价格是否超出涨跌幅限制
            var snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
            if (snapshot != null)
            {
                // A limit of zero or less counts as absent. With no snapshot at all, the check
                // passes.
                if ((snapshot.UpPrice > 0 && EntrustPrice.DoubleGreaterThan((double) snapshot.UpPrice))
                    || (snapshot.DownPrice > 0 && EntrustPrice.DoubleLessThan((double) snapshot.DownPrice)))
                {
                    Bribebex.WPF.Core.MessageBox.Error("委托价格超出涨跌幅限制", Strings.TipsTitle);
                    FocusedElement = FocusedElement.EntrustPrice;
                    // Returning false after the error and moving focus to the price field lets the
                    // user correct the price.
                    return false;
                }
            }
            return true;
        }

        protected override bool ConfirmEntrust()
        {
            var viewModel = new MarginEntrustConfirmViewModel
            {
                EntrustBS = this.EntrustBS,
                ExchangeType = this.ExchangeType,
                StockCode = this.QuoteCode.ProdCode,
                EntrustPrice = this.EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = this.EntrustAmount ?? 0,
                EntrustProp = this.EntrustProp,
                EntrustType = this.EntrustType,
                StockName = this.StockName,
                StockType = this.StockType,
                IsRegistration = this.IsRegistration,
                IsShowBondRiskNotice = IsShowBondRiskNotice,
                BondRiskNotice = BondRiskNotice
            };
            bool? result = WindowManager.ShowDialog(viewModel);
            // Only an explicit true confirms. A false or null dialog result cancels the order.
            return result == true;

        }

        #endregion

        #region 

        private bool IsFullAmount(int amount)
        {
            var amountMax = TradeHelper.GetAmountMax(StockType, ExchangeType, EntrustProp, CreUser.NodeType);
            // The comparison is inclusive, so a reply equal to the cap counts as full.
            return amount >= amountMax;
        }

        /// <summary>
        /// Estimates the buy amount from available balance. A plain limit order uses the entered
        /// price, and other properties use the snapshot's upper limit price. The result is rounded
        /// down to a whole multiple of EntrustAmountInterval. For example, a balance of 10000 at
        /// price 3.3 gives 3030.3, which truncates to 3030 and then becomes 3000 with an interval
        /// of 100. A missing price, missing snapshot or zero upper limit gives 0.
        /// </summary>
        private int GetEnableAmount()
        {
            double amount = 0;
            if (EntrustProp == Constant.DICT_ENTRUST_PROP_0)
            {
                if (EntrustPrice > 0)
                {
                    amount = CreUser.TradeData.CapitalInfo.EnableBalance / (double)EntrustPrice.Value;
                }
            }
            else
            {
                var snapshot = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode);
                if (snapshot != null && snapshot.UpPrice > 0)
                {
                    amount = CreUser.TradeData.CapitalInfo.EnableBalance / (double)snapshot.UpPrice;
                }
            }
            // The value is clamped before the int cast so a huge balance-to-price ratio cannot
            // overflow.
            if (amount > int.MaxValue)
            {
                amount = int.MaxValue;
            }

            return ((int)amount) / (EntrustAmountInterval) * (EntrustAmountInterval);
        }
        #endregion


        #region 融券客户端

        public ICommand SplitSettingCommand
        {
            get
            {
                // Each read of the property returns a new command. The menu selection is published
                // before the settings dialog is opened with that screen.
                return new DelegateCommand(() =>
                {
                    var viewModel = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                    var msg = new SettingMenuSelectMessage { IsParentMenu = false, SelectMeunName = "拆分设置" };
                    EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(msg);
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        #endregion
    }
}
