/*
 * Handles entry of covered-position requests for an option underlying. Choosing an underlying
 * looks up its option codes in the user's trade data, takes the exchange type from them, queries
 * the coverable amount and moves focus to the amount field. A confirmed entry sends a covered
 * transaction carrying the option fund accounts and LockDirection. When an OptionCoveredMessage
 * arrives, a quote snapshot is fetched and the panel replays the same selection path, so a code
 * chosen elsewhere fills this panel.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Option.ViewModels;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bribebex.PTrade.Option.Models
{
    /// <summary>
    /// 期权备兑录入面板
    /// </summary>
    public class CoveredEntrustPanel : OptionEntrustPanel
    {
        // 期权代码详情
        private List<OptionQryOptionCodeResponse> _optionInfo;
        /// <summary>
        /// 锁定方向
        /// </summary>
        protected char LockDirection { get; set; }
        /// <summary>
        /// Neither the covered request nor the confirm dialog carries a price, so the base
        /// limit-price requirement is switched off.
        /// </summary>
        protected override bool NeedLimitPrice
        {
            get { return false; }
        }
        protected override double DefaultEntrustPrice
        {
            get { return 1; }
        }
        protected override FocusedElement CodeValidFocusedElement
        {
            get { return FocusedElement.EntrustAmount; }
        }
        /// <summary>
        /// Replaces the base reaction to entrust property changes with a one-millisecond delay and
        /// no other work.
        /// </summary>
        protected override async void OnEntrustPropChanged()
        {
            await Task.Delay(1);
        }

        /// <summary>
        /// A code counts only if a quote was selected, the typed code still equals its ProdCode and
        /// the lookup in TargetQuoteCodeSelected succeeded; editing the text after a selection
        /// makes it invalid.
        /// </summary>
        protected override bool IsValidCode()
        {
            return TargetQuoteCode != null && TargetStockCode == TargetQuoteCode.ProdCode && _optionInfo != null;
        }

        protected override bool CheckInput()
        {
            return CheckStockCode() && CheckEntrustAmount();
        }

        /// <summary>
        /// Casts to the reply type that Entrust produces and shows the entrust number through
        /// GetEntrustNoView.
        /// </summary>
        protected override void NotifyEntrustSuccess(Reply reply)
        {
            OptionCoveredTransResponse response = (reply as Reply<OptionCoveredTransResponse>).Response;
            MessageBox.Success(string.Format("备兑受理成功，合同编号：{0}", GetEntrustNoView(response.EntrustNo)), "备兑受理成功");
        }

        protected override void ClearInput()
        {
            EntrustAmount = null;
        }

        protected override void ClearAuxiliary()
        {
            EnableAmount = null;
        }

        /// <summary>
        /// Starts at 0 rather than null, so a failed query or an empty result leaves zero shown;
        /// only the first result row is read.
        /// </summary>
        protected override async Task UpdateEnableAmount()
        {
            EnableAmount = 0;
            if (TargetQuoteCode == null)
                return;
            OptionQryCoveredRequest request = new OptionQryCoveredRequest(OptionUser)
            {
                ExchangeType = ExchangeType,
                StockCode = TargetQuoteCode.ProdCode,
                //资金账号
                FundAccount = CompanyService.Instance.GetCompany(OptionUser).GetOptionFundAccount(),
                //期权账号
                FundAccountOpt = CompanyService.Instance.GetCompany(OptionUser).GetOptionFundAccountOpt(),
                LockDirection = LockDirection
            };
            Reply reply = await CompanyService.Instance.GetCompany(OptionUser).QueryOptionCoveredAmount(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误信息");
                return;
            }
            if ((reply as Reply<OptionQryCoveredResponse>).Result.Count > 0)
                EnableAmount = (reply as Reply<OptionQryCoveredResponse>).Result[0].EnableAmount;
        }
        /// <summary>
        /// The order goes ahead only when the dialog returns true; false or a dialog closed without
        /// a result both count as cancel.
        /// </summary>
        protected override bool ConfirmEntrust()
        {
            var confirmViewModel = new OptionEntrustConfirmViewModel
            {
                ComfirmType = '2',
                ExchangeType = ExchangeType,
                TargetStockCode = TargetQuoteCode.ProdCode,
                EntrustAmount = EntrustAmount ?? 0,
                LockDirection = LockDirection
            };
            return WindowManager.ShowDialog(confirmViewModel, null) == true;
        }
        /// <summary>
        /// A null EntrustAmount is sent as 0; the request is sent through OptionUser.Api, while the
        /// amount query goes through the company service.
        /// </summary>
        protected override async Task<Reply> Entrust()
        {
            OptionCoveredTransRequest request = new OptionCoveredTransRequest(OptionUser)
            {
                ExchangeType = ExchangeType,
                StockCode = TargetQuoteCode.ProdCode,
                EntrustAmount = EntrustAmount ?? 0,
                //资金账号
                FundAccount = CompanyService.Instance.GetCompany(OptionUser).GetOptionFundAccount(),
                //期权账号
                FundAccountOpt = CompanyService.Instance.GetCompany(OptionUser).GetOptionFundAccountOpt(),
                LockDirection = LockDirection
            };
            Reply response = await OptionUser.Api.OptionCoveredTrans(request);
            return response;
        }

        /// <summary>
        /// The refresh message carries GroupId so listeners can tell which panel group asked for
        /// fresh query data.
        /// </summary>
        protected override void UpdateEntrustQueryInfo()
        {
            RefreshOptionalMessage queryEvent = new RefreshOptionalMessage
            {
                GroupId = GroupId
            };
            EventAggregator.GetEvent<PubSubEvent<RefreshOptionalMessage>>().Publish(queryEvent);
        }
        /// <summary>
        /// Each read of the property builds a new DelegateCommand.
        /// </summary>
        public ICommand TargetQuoteCodeSelectedCommand
        {
            get { return new DelegateCommand(TargetQuoteCodeSelected); }
        }

        public ICommand TargetStockCodeChangedCommand
        {
            get { return new DelegateCommand(TargetStockCodeChanged); }
        }

        /// <summary>
        /// The lookup is keyed by the selected ProdCode; on a hit, ExchangeType comes from the
        /// first option entry and the enable amount is awaited before SetDefaultEntrustAmount runs.
        /// </summary>
        private async void TargetQuoteCodeSelected()
        {
            List<OptionQryOptionCodeResponse> optionInfo;
            if (OptionUser.TradeData.AllOptionStockCodeDic.TryGetValue(TargetQuoteCode.ProdCode, out optionInfo))
            {
                _optionInfo = optionInfo;
                this.ExchangeType = this._optionInfo[0].ExchangeType;
                UpdateEntrustAmountInterval();
                await UpdateEnableAmount();
                SetDefaultEntrustAmount();
                PublistQuoteCodeMessage(TargetQuoteCode);
                FocusedElement = FocusedElement.EntrustAmount;
            }
            else
            {
                // Clearing _optionInfo makes IsValidCode fail until a valid code is chosen, and
                // focus goes back to the code field.
                _optionInfo = null;
                MessageBox.Error(string.Format("合同代码 {0} 无效", TargetQuoteCode.ProdCode), "错误信息");
                FocusedElement = FocusedElement.OptionCode;
            }
        }

        /// <summary>
        /// Inputs are cleared only when the typed code no longer matches a resolved selection; a
        /// still-valid code keeps the entered amount.
        /// </summary>
        private void TargetStockCodeChanged()
        {
            if (!IsValidCode())
            {
                ClearInput();
                ClearAuxiliary();
            }
        }
        /// <summary>
        /// The base registrations stay in place, and covered messages pass through FilterMessage
        /// before they reach the handler.
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            SubscribeMessage<OptionCoveredMessage>(OnOptionCoveredMessage, FilterMessage);
        }

        private void OnOptionCoveredMessage(OptionCoveredMessage msg)
        {
            if (msg.CoveredInfo == null)
                return;
            // An exchange type can map to several market codes; the first is used, or null when
            // there is none.
            string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(msg.CoveredInfo.ExchangeType).FirstOrDefault();
            QuoteHelper.GetSnapshot(msg.CoveredInfo.StockCode, marketCode, (snapshot) =>
            {
                // Setting both codes from the same snapshot keeps IsValidCode's match true before
                // the selection path runs again.
                TargetQuoteCode = new QuoteCode
                {
                    ProdCode = snapshot.ProdCode,
                    MarketCode = snapshot.MarketCode
                };
                TargetStockCode = TargetQuoteCode.ProdCode;
                TargetQuoteCodeSelected();
            }, null);
        }
    }
}
