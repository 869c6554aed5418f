/*
 * Drives an order panel for splitting, merging or converting fund shares, built on the shared
 * StockEntrustPanel flow. The selected EntrustMode sets EntrustBS and, together with ExchangeType,
 * EntrustProp. Those values decide how UpdateEnableAmount finds the available quantity: a LOF
 * split/merge query, the current position, or a fund split/merge query. CheckStockCode adds a
 * check of the transfer target code. ConfirmEntrust shows a confirmation dialog, and Entrust then
 * sends one of four API requests chosen by exchange and mode. After an order, ClearAuxiliary
 * resets the helper state and UpdateEntrustQueryInfo publishes a refresh message to other panels.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 基金申赎拆分合并下单框
    /// </summary>
    [Export("FundSplitMergePanelViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class FundSplitMergePanelViewModel : StockEntrustPanel
    {
        /// <summary>
        /// Split and Merge modes get the sell-side message; only Transer mode gets the buy-side
        /// one.
        /// </summary>
        protected override string ERROR_STOCK_CODE
        {
            get { return EntrustMode != EntrustMode.Transer ? Resources.ERROR_SELL_OUTFITCODE : Resources.ERROR_BUY_OUTFITCODE; }
        }

        protected override string ERROR_ENTRUST_AMOUNT => Resources.ERROR_ENTRUST_AMOUNT;

        protected override string OVER_LIMIT_ENTRUST_AMOUNT => Resources.OVER_LIMIT_ENTRUST_AMOUNT;

        /// <summary>
        /// No limit price is needed because the price is fixed. DefaultEntrustPrice of 1 is sent by
        /// Entrust for ExchangeType "E" and used by ConfirmEntrust when EntrustPrice is null.
        /// </summary>
        protected override bool NeedLimitPrice => false;

        protected override double DefaultEntrustPrice => 1;

        /// <summary>
        /// Once the code is valid, focus moves to the amount box, except in Transer mode, where the
        /// target code must be entered next.
        /// </summary>
        protected override FocusedElement CodeValidFocusedElement => EntrustMode != EntrustMode.Transer ? FocusedElement.EntrustAmount : FocusedElement.TransferCode;

        /// <summary>
        /// 转入代码
        /// </summary>
        public string TransferCode
        {
            get { return GetValue(() => TransferCode); }
            set { SetValue(() => TransferCode, value); }
        }

        /// <summary>
        /// 转入标的
        /// </summary>
        public QuoteCode TransferQuoteCode
        {
            get { return GetValue(() => TransferQuoteCode); }
            set { SetValue(() => TransferQuoteCode, value); }
        }

        /// <summary>
        /// 下单模式
        /// </summary>
        public EntrustMode EntrustMode
        {
            get { return GetValue(() => EntrustMode); }
            set
            {
                // The callback recomputes the derived order fields whenever the mode is set. For
                // example, Split gives EntrustBS '2' and, on exchange "E", EntrustProp "8H"; Merge
                // or Transer give '1' and "8G". The query requests send EntrustBS, so it must stay
                // in step with the mode.
                SetValue(() => EntrustMode, value, () =>
                {
                    SetEntrustProp();
                    EntrustBS = EntrustMode == EntrustMode.Split ? '2' : '1';
                });
            }
        }

        /// <summary>
        /// 转入代码选中后执行
        /// </summary>
        public ICommand TransCodeSelectedCommand
        {
            get
            {
                // A new command is built on each get. It copies the picked quote's ProdCode into
                // TransferCode, so CheckTransCodeSame passes unless the user edits the text later.
                // It reads TransferQuoteCode, so a quote must have been selected first.
                return new DelegateCommand(() =>
                {
                    TransferCode = TransferQuoteCode.ProdCode;
                    FocusedElement = FocusedElement.EntrustAmount;
                });
            }
        }

        /// <summary>
        /// Returns false when no quote has been picked, or when the typed code differs from the
        /// picked quote's ProdCode. This stops a hand-typed code that was never resolved to a quote
        /// from being submitted.
        /// </summary>
        private bool CheckTransCodeSame()
        {
            return TransferQuoteCode != null && TransferCode == TransferQuoteCode.ProdCode;
        }

        /// <summary>
        /// 初始化可选项
        /// </summary>
        protected override void InitialOptions()
        {
        }

        /// <summary>
        /// 初始化初始值
        /// </summary>
        protected override void InitialValues()
        {
            EntrustMode = EntrustMode.Split;
            EntrustBS = '2';
            // The amount step is read with fixed arguments "8A" and "E", whatever the current
            // code. InitialStockCodeInfo later recomputes it through UpdateEntrustAmountInterval
            // once the code is known.
            EntrustAmountInterval = TradeHelper.GetAmountStep("8A", "E", CurrentUser.NodeType, "", ' ');
        }

        /// <summary>
        /// 初始化窗口代码信息后执行已付给下单金额和价格，用于解决代码闭环信息获得比窗口打开晚问题
        /// </summary>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // Order matters here. Name and type are stored first, then EntrustProp is set, because
            // the stock type and exchange drive the later branches. The available amount is
            // awaited before the default amount is set.
            InputConfirmResult = inputConfirm;

            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            SetEntrustProp();

            UpdateEntrustAmountInterval();
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
        }

        /// <summary>
        /// 设置默认委托属性
        /// </summary>
        protected override void SetEntrustProp()
        {
            // Only exchange "E" varies by mode ("8H" for Split, "8G" otherwise). Every other
            // exchange uses "8A" in all modes.
            if (ExchangeType == "E")
            {
                EntrustProp = EntrustMode == EntrustMode.Split ? "8H" : "8G";
            }
            else
            {
                EntrustProp = "8A";
            }
        }

        /// <summary>
        /// Left empty because the price is fixed, so a price change needs no recalculation here.
        /// </summary>
        protected override void OnEntrustPriceChanged()
        {
        }

        /// <summary>
        /// 更新可委托数量
        /// </summary>
        protected override async Task UpdateEnableAmount()
        {
            #region 松鼠版
            // For SS and SH node users, the price is pinned to 1 and the base class computes the
            // available amount. None of the branches below run for them.
            if (SecuUser.NodeType == NodeType.SS || SecuUser.NodeType == NodeType.SH)
            {
                EntrustPrice = 1;
                await base.UpdateEnableAmount();
                return;
            }
            #endregion
            // NET node users only get the fixed price, and EnableAmount keeps whatever value it
            // had.
            if (SecuUser.NodeType == NodeType.NET)
            {
                EntrustPrice = 1;
            }
            else if (IsValidCode())
            {
                // The branch order matters. Stock type "J" on exchange "E" always uses the LOF
                // query, even in Transer mode. Transer mode otherwise reads the position.
                // Everything else uses the fund split/merge query.
                if (StockType == "J" && ExchangeType == "E")
                {
                    #region LOF拆分合并(深) 查询可委托金额
                    var reply = await QueryLOFSplitMergeAmount();
                    if (!reply.HasError)
                    {
                        // Split reads SplitAmount; any other mode reads MergeAmount. The value is
                        // then floored by the amount step.
                        int splitMergeAmount = EntrustMode == EntrustMode.Split ? reply.Response.SplitAmount : reply.Response.MergeAmount;
                        EnableAmount = Utility.Round(splitMergeAmount, EntrustAmountInterval, RoundType.Floor);
                    }
                    else
                    {
                        // On a query error, the message is shown, focus returns to the code box,
                        // and the available amount is cleared.
                        MessageBox.Error(reply.ErrorInfo, Resources.TITLE_ERROR);
                        FocusedElement = FocusedElement.StockCode;
                        EnableAmount = null;
                    }
                    #endregion
                }
                else if (EntrustMode == EntrustMode.Transer)
                {
                    #region 普通基金合并 查询持仓可用
                    // Positions are re-queried before the lookup so the available quantity is
                    // current. The match needs both code and exchange type to agree.
                    await SecuUser.TradeData.QueryPositionInfo();
                    var positionInfo = SecuUser.TradeData.PositionInfos.FirstOrDefault(a => a.StockCode == StockCode && a.ExchangeType == ExchangeType);
                    if (positionInfo != null)
                    {
                        EnableAmount = Utility.Round(positionInfo.EnableAmount, EntrustAmountInterval, RoundType.Floor);
                    }
                    else
                    {
                        // Without a holding in this code there is nothing to convert, so no
                        // available amount is shown.
                        EnableAmount = null;
                    }
                    #endregion
                }
                else
                {
                    #region 普通基金查询可委托金额
                    var reply = await QueryFundSplitMergeAmount();
                    if (!reply.HasError)
                    {
                        int fundSplitMergeAmount = EntrustMode == EntrustMode.Split ? reply.Response.SplitAmount : reply.Response.MergeAmount;
                        EnableAmount = Utility.Round(fundSplitMergeAmount, EntrustAmountInterval, RoundType.Floor);
                    }
                    else
                    {
                        MessageBox.Error(reply.ErrorInfo, Resources.TITLE_ERROR);
                        FocusedElement = FocusedElement.StockCode;
                        EnableAmount = null;
                    }
                    #endregion
                }
            }
            else
            {
                // An invalid code clears the available amount instead of keeping a stale value.
                EnableAmount = null;
            }
        }

        protected override bool CheckInput()
        {
            // The amount is checked only when the code check passes, so just one error message
            // appears at a time.
            return CheckStockCode() && CheckEntrustAmount();
        }

        /// <summary>
        /// 检查证券代码
        /// </summary>
        /// <returns></returns>
        protected override bool CheckStockCode()
        {
            // The base code checks run first. The transfer target check applies only in Transer
            // mode and sends focus to the target code box when it fails.
            if (!base.CheckStockCode())
            {
                return false;
            }

            if (this.EntrustMode == EntrustMode.Transer && !CheckTransCodeSame())
            {
                MessageBox.Info(Resources.ERROR_TRANSCODE, Resources.TITLE_TIPS);
                FocusedElement = FocusedElement.TransferCode;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 确认委托
        /// </summary>
        protected override bool ConfirmEntrust()
        {
            // A null price falls back to the fixed default of 1, and a null amount is shown as 0.
            var confirmModel = new StockEntrustConfirmViewModel
            {
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                StockName = this.StockName,
                EntrustBS = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                EntrustPrice = this.EntrustPrice ?? this.DefaultEntrustPrice,
                EntrustAmount = this.EntrustAmount ?? 0,
                EntrustMode = this.EntrustMode,
                StockType = this.StockType
            };

            // ShowDialog returns a nullable result. Closing or cancelling the dialog gives false
            // or null, and only an explicit true lets the order go ahead.
            return WindowManager.ShowDialog(confirmModel, null, true, false) == true;
        }

        /// <summary>
        /// 下单后清空辅助信息
        /// </summary>
        protected override void ClearAuxiliary()
        {
            // Only per-order helper state is reset. EntrustMode, and with it EntrustBS and
            // EntrustProp, carries over to the next order.
            InputConfirmResult = null;
            TransferCode = null;
            TransferQuoteCode = null;
            EnableAmount = null;
        }

        /// <summary>
        /// 委托下单
        /// </summary>
        /// <returns></returns>
        protected override async Task<Reply> Entrust()
        {
            // Exchange "E" is tested before the mode, so every mode on that exchange goes through
            // SecuprtEntrust with the EntrustProp and EntrustBS derived from the mode.
            if (ExchangeType == "E")
            {
                #region 股份合并
                // The price is always the fixed default, not EntrustPrice, and EntrustBalance
                // carries the same value as EntrustAmount.
                var request = new SecuprtEntrustRequest(SecuUser)
                {
                    ExchangeType = this.ExchangeType,
                    StockCode = this.StockCode,
                    EntrustPrice = this.DefaultEntrustPrice,
                    EntrustAmount = this.EntrustAmount ?? 0,
                    EntrustProp = this.EntrustProp,
                    EntrustBS = this.EntrustBS,
                    EntrustBalance = this.EntrustAmount ?? 0,
                    AssetProp = this.SecuUser.AssetProp,
                    PtEntrustSrc = this.TradeMenuId,
                    AgreementId = this.AgreementId
                };

                return await this.SecuUser.Api.SecuprtEntrust(request);
                #endregion
            }
            else if (this.EntrustMode == EntrustMode.Split)
            {
                #region LOF基金拆分
                var request = new AHFundSplitRequest(SecuUser)
                {
                    ExchangeType = this.ExchangeType,
                    StockCode = this.StockCode,
                    EntrustAmount = this.EntrustAmount ?? 0,
                    PtEntrustSrc = this.TradeMenuId
                };

                return await this.SecuUser.Api.AHFundSplit(request);
                #endregion
            }
            else if (this.EntrustMode == EntrustMode.Merge)
            {
                #region LOF基金合并
                var request = new AHFundMergeRequest(SecuUser)
                {
                    ExchangeType = this.ExchangeType,
                    StockCode = this.StockCode,
                    EntrustAmount = this.EntrustAmount ?? 0,
                    PtEntrustSrc = this.TradeMenuId
                };

                return await this.SecuUser.Api.AHFundMerge(request);
                #endregion
            }
            else
            {
                #region 普通基金转换
                // This branch handles Transer and any other mode not matched above. It is the only
                // request that sends TransferCode, which CheckStockCode has already matched
                // against the chosen quote.
                var request = new AHFundTransRequest(SecuUser)
                {
                    ExchangeType = this.ExchangeType,
                    StockCode = this.StockCode,
                    TransCode = this.TransferCode,
                    EntrustAmount = this.EntrustAmount ?? 0,
                    PtEntrustSrc = this.TradeMenuId
                };

                return await this.SecuUser.Api.AHFundTrans(request);
                #endregion
            }
        }

        /// <summary>
        /// 更新面板委托数据
        /// </summary>
        protected override void UpdateEntrustQueryInfo()
        {
            // Mode 1 and this panel's GroupId go with the message, so subscribers in the same
            // group can refresh their order data. Source lets them recognise the sender.
            var message = new AHStockRefreshMessage() { GroupId = this.GroupId, Source = this, Mode = 1 };
            this.EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        /// <summary>
        /// 查询LOF拆分合并数量
        /// </summary>
        private async Task<Reply<LOFMergeSplitAmountQryResponse>> QueryLOFSplitMergeAmount()
        {
            // The request carries the current EntrustBS, so the answer depends on the mode set
            // through the EntrustMode setter.
            var request = new LOFMergeSplitAmountQryRequest(SecuUser)
            {
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                EntrustBS = this.EntrustBS,
                PtEntrustSrc = this.TradeMenuId
            };

            return await SecuUser.Api.QueryLOFMergeSplitAmount(request);
        }

        /// <summary>
        /// 查询基金拆分合并数量
        /// </summary>
        private async Task<Reply<FundMergeSplitAmountQryResponse>> QueryFundSplitMergeAmount()
        {
            // This is built like the LOF query but calls a different API. It is used for every
            // code outside the LOF branch whenever the mode is not Transer.
            var request = new FundMergeSplitAmountQryRequest(SecuUser)
            {
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                EntrustBS = this.EntrustBS,
                PtEntrustSrc = this.TradeMenuId
            };

            return await SecuUser.Api.QueryFundMergeSplitAmount(request);
        }
    }
}
