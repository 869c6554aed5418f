/*
 * Adapts the stock entrust panel for new-share trading. The behaviour flags turn off limit-price
 * and limit-amount handling and adding to the watch list, and they ask for the code to be cleared.
 * EntrustProp and EntrustBS are fixed in the constructor, and the emptied hooks never change them.
 * The default price comes from the latest quote snapshot and the default amount from the enable
 * amount. Entrust sends either through the separate path for exchange type 30 or as a standard
 * EntrustRequest. A new-stock double-click message switches the quoted code.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 炒新交易主页面
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("NewShareEntrustViewModel", typeof(IPlugin))]
    public class NewShareEntrustViewModel : StockEntrustPanel
    {
        #region Variable
        protected override bool NeedLimitPrice
        {
            get
            {
                //炒新都是限价单
                return false;
            }
        }
        protected override bool NeedLimitAmount
        {
            get
            {
                //数量不限
                return false;
            }
        }

        protected override bool NeedClearCode
        {
            get
            {
                return true;
            }
        }

        protected override bool NeedAddOptional
        {
            get
            {
                //炒新交易不允许加自选
                return false;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// 炒新交易
        /// </summary>
        public NewShareEntrustViewModel()
            : base()
        {
            // These values stay as set here, because InitialEntrustProps and SetEntrustProp are
            // overridden to do nothing.
            this.EntrustProp = "0";
            this.EntrustBS = '1';
        }
        #endregion

        #region Method
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // Every shortcut is reported as unhandled, and the base handler is never called.
            await Task.Delay(1);
            return false;
        }
        protected override void InitialValues()
        {

        }

        protected override void InitialEntrustProps()
        {

        }

        protected override void SetEntrustProp()
        {
            //炒新写死只能委托限价
        }

        protected override void OnEntrustPriceChanged()
        {
            //炒新不需要转换委托类型
        }

        protected override void SetDefaultEntrustPrice()
        {
            // 委托价格默认行情最新价
            if (this.QuoteCode != null)
            {
                QuoteSnapshot quoteSnapshot = QuoteHelper.GetSnapshot(this.StockCode, this.QuoteCode.MarketCode);
                if (quoteSnapshot != null)
                {
                    // When the last price is zero, the previous close is used instead: LastPrice 0
                    // with PreClose 12.5 gives 12.5. If there is no quote code or no snapshot, the
                    // price is left unchanged.
                    this.EntrustPrice = (double)(quoteSnapshot.LastPrice == 0 ? quoteSnapshot.PreClose : quoteSnapshot.LastPrice);
                }
            }
        }

        /// <summary>
        /// 委托数量默认使用持仓数量
        /// </summary>
        protected override void SetDefaultEntrustAmount()
        {
            // This parses as EnableAmount < 0 ? 0 : (EnableAmount ?? 0). So -100 gives 0, null
            // gives 0 (because null < 0 is false), and 500 gives 500.
            this.EntrustAmount = this.EnableAmount < 0 ? 0 : this.EnableAmount ?? 0;
        }

        protected override async Task<Reply> Entrust()
        {
            Reply reply;
            // The resolved price is used only by the standard request below. A null amount is sent
            // as 0.
            double price = this.EntrustPrice ?? this.DefaultEntrustPrice;
            //是否是三板的委托处理
            if (this.ExchangeType == "30")
            {
                reply = await ThirdBoardEntrust();
            }
            else
            {
                var request = new EntrustRequest(this.SecuUser)
                {
                    ExchangeType = this.ExchangeType,
                    StockCode = this.StockCode,
                    EntrustPrice = price,         //新需求产品里，炒新为4个价格，确认工单后也有价格
                    EntrustAmount = this.EntrustAmount ?? 0,
                    EntrustBs = this.EntrustBS,
                    EntrustProp = this.EntrustProp,
                    PtEntrustSrc = this.TradeMenuId,
                    StockAccount = this.StockAccount,
                    AgreementId = this.AgreementId
                };
                reply = await this.SecuUser.Api.Entrust(request);
            }
            return reply;
        }

        /// <summary>
        /// 创业板锁量提示
        /// </summary>
        /// <returns></returns>
        protected override bool CheckStarMarketConfirm()
        {
            // The current code, the exchange and the control string from InputConfirmResult are
            // wrapped into a one-item list, so the shared helper's check can be reused for a
            // single entrust.
            var confirmResult = new List<NewStockQryResponse>()
            { new NewStockQryResponse()
                {
                     StockCode = this.StockCode,
                     ExchangeType = ExchangeType,
                     StkcodeCtrlStr = this.InputConfirmResult.StkcodeCtrlStr
                }
            };
            return NewShareSubscribeHelper.StarMarketConfirmValid(confirmResult);
        }
        #endregion

        #region Event
        protected override void RegisterMessages()
        {
            // The base subscriptions are registered first. The double-click subscription is
            // filtered through FilterMessage.
            base.RegisterMessages();
            SubscribeMessage<NewStockDoubleClickMessage>(HandleNewStockDoubleClickMessage, FilterMessage);
        }

        protected virtual void HandleNewStockDoubleClickMessage(NewStockDoubleClickMessage message)
        {
            this.UpdateQuoteCode(message.QuoteCode);
        }
        #endregion
    }
}
