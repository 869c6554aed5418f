/*
 * Drives an option exercise order panel: it fills its fields from a clicked option position and
 * then sends an exercise order through the company service. A click on a position with hold type
 * '0' stores that record and then sets the codes, name, hold type, price step, exercise price,
 * enable amount and default amount in turn. IsValidCode passes only after such a record has been
 * stored. InitialValues sets fixed buy/sell and open/close flags, and the overridden change hooks
 * only yield. Entrust builds the request from the panel state, sending the underlying code as
 * StockCode and the option code as OptionCode.
 */
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Option.Models;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using System.Linq;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Option.ViewModels
{
    [Export("OptionExercisePanelViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OptionExercisePanelViewModel : OptionEntrustPanel
    {
        /// <summary>
        /// Position record from the last accepted click. It stays null until then, which makes
        /// IsValidCode fail.
        /// </summary>
        private OptionQryPositionResponse _optionHoldInfo;

        #region Auxiliary

        public string ContractCode
        {
            get => GetValue(() => ContractCode);
            set => SetValue(() => ContractCode, value);
        }

        public char HoldType
        {
            get => GetValue(() => HoldType);
            set => SetValue(() => HoldType, value);
        }

        #endregion

        #region 字符常量

        protected override string ERROR_STOCK_CODE => Tips.ERROR_36030;
        protected override string ERROR_ENTRUST_PRICE => Tips.ERROR_36007;
        protected override string ERROR_ENTRUST_AMOUNT => Tips.ERROR_36031;

        protected override string OVER_LIMIT_ENTRUST_PRICE => Tips.ERROR_36033;
        protected override string OVER_LIMIT_ENTRUST_AMOUNT => Tips.ERROR_36034;

        #endregion

        protected override bool NeedShowError => true;

        #region Operations

        protected override void InitialValues()
        {
            // Fixed flags for an exercise order; the flag change hooks below do nothing, so these
            // values are not recomputed afterwards.
            EntrustBS = '2';
            EntrustOC = 'X';
            EntrustProp = Default.OPTION_ENTRUST_PROP;
            EntrustPriceInterval = 0.0001;
            IsCovered = false;
        }

        /// <summary>
        /// Replaces the base reaction with a no-op; the delay only gives the async method something
        /// to await.
        /// </summary>
        protected override async void OnEntrustBSChanged()
        {
            await Task.Delay(1);
        }

        protected override async Task OnEntrustOCChanged()
        {
            await Task.Delay(1);
        }

        protected override async Task OnIsCoveredChanged()
        {
            await Task.Delay(1);
        }

        #endregion
        #region ChangeAffair

        protected override void UpdateEntrustPriceInterval()
        {
            // The step changes only when the option code is in the account's option dictionary;
            // otherwise the previous value, initially 0.0001, stays.
            if (OptionUser.TradeData.AllOptionCodeDic.TryGetValue(StockCode, out var optionCodeQuery))
                EntrustPriceInterval = CompanyService.Instance.GetCompany(OptionUser)
                    .GetOptionEntrustPriceInterval(new System.Collections.Generic.List<OptionQryOptionCodeResponse>() { optionCodeQuery }, 
                    StockCode, ExchangeType);
        }

        protected override bool IsValidCode() => _optionHoldInfo != null;

        protected override bool CheckEntrustPrice()
        {
            // The price check is skipped unless the company setting asks for exercise price
            // checks, and then the base check decides.
            return !(CompanyService.Instance.GetCompany(OptionUser).IsCheckOptionExercisePrice()) || base.CheckEntrustPrice();
        }

        #endregion Operations

        #region Request

        /// <summary>
        /// 业务委托 Async
        /// </summary>
        protected override async Task<Reply> Entrust()
        {
            // A missing price falls back to DefaultEntrustPrice and a missing amount to 0; the
            // covered flag is '1' or the null char.
            var req = new OptionEntrustRequest(OptionUser)
            {
                ExchangeType = ExchangeType,
                StockCode = TargetStockCode,
                OptionCode = StockCode,

                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,

                EntrustBS = EntrustBS,
                EntrustOC = EntrustOC,
                CoveredFlag = IsCovered ? '1' : '\0',
                EntrustProp = EntrustProp
            };


            return await CompanyService.Instance.GetCompany(OptionUser).OptionExerciseEntrust(req);
        }

        #endregion Request

        #region Properties

        protected override void ClearAuxiliary()
        {
            StockCode = null;
            ContractCode = null;
            StockName = null;

            // The null char matches no accepted position, because only hold type '0' passes the
            // click handler.
            HoldType = '\0';
            EnableAmount = null;
        }

        #endregion Properties

        #region Message

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Position clicks must pass FilterMessage before they reach the handler.
            SubscribeMessage<Bribebex.PBOXFAST.Infrastructure.OptionPositionClickMessage>(OnReceivedOptionPositionClickMessage, FilterMessage);
        }

        private async void OnReceivedOptionPositionClickMessage(Bribebex.PBOXFAST.Infrastructure.OptionPositionClickMessage message)
        {
            // Other hold types and empty clicks return early and leave the current panel values
            // unchanged.
            if (message.PositionInfo == null || message.PositionInfo.HoldType != '0')
                return;

            _optionHoldInfo = message.PositionInfo;

            TargetQuoteCode = CompanyService.Instance.GetCompany(OptionUser).GetOptionQuoteCode(message);
            TargetStockCode = TargetQuoteCode.ProdCode;

            ExchangeType = _optionHoldInfo.ExchangeType;
            StockCode = _optionHoldInfo.OptionCode;

            // Takes the first market code mapped from the exchange type, or null when none is
            // mapped.
            var targetMarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodeByCodeType(ExchangeType, QuoteCodeTypes.EXCHANGE).FirstOrDefault();
            // The callback sets QuoteCode and publishes it; this method carries on without
            // awaiting the snapshot.
            Bribebex.PTrade.Core.QuoteHelper.GetSnapshot(StockCode, targetMarketCode, snapshot =>
            {
                QuoteCode = new QuoteCode { ProdCode = snapshot.ProdCode, MarketCode = snapshot.MarketCode };
                PublistQuoteCodeMessage(QuoteCode);
            }, null);


            ContractCode = CompanyService.Instance.GetCompany(OptionUser).GetOptionContractCode(message);
            StockName = CompanyService.Instance.GetCompany(OptionUser).GetOptionCodeName(message);


            HoldType = _optionHoldInfo.HoldType;

            UpdatePricePrecision();
            UpdateEntrustPriceInterval();

            // Runs after the precision and step updates, so the prefilled exercise price is set
            // once those are in place.
            EntrustPrice = CompanyService.Instance.GetCompany(OptionUser).GetExercisePrice(_optionHoldInfo);

            UpdateEntrustAmountInterval();
            // Awaited so that the default amount is computed from the refreshed enable amount.
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();

            // The price is already prefilled, so focus moves to the amount field.
            FocusedElement = FocusedElement.EntrustAmount;
        }

        #endregion
    }
}
