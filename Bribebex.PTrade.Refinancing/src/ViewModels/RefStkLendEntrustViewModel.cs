/*
 * Drives the securities-lending sell entry panel. A selected quote code is checked through the
 * trade API, its name and type fill the panel, and the lendable amount is queried for the exchange
 * and code. Business codes come from the REF_NORMAL_INFO system config, and picking one resets the
 * meeting number and base rate before the amount is refreshed. Submitting runs validation, then an
 * optional confirmation dialog, then sends a RefStkLendRequest. On success it publishes a refresh
 * message and clears or re-checks the input as the panel's flags direct.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Markup;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    /// <summary>
    /// 融资融券：融券卖出
    /// </summary>
    [Export("RefStkLendEntrustViewModel", typeof (IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RefStkLendEntrustViewModel : EntrustPanel
    {
        #region Properties

        /// <summary>
        /// 期限
        /// </summary>
        public int RefTerm
        {
            get { return GetValue(() => RefTerm); }
            set { SetValue(() => RefTerm, value); }
        }

        /// <summary>
        /// 融资会议号
        /// </summary>
        public string CbpconferId
        {
            get { return GetValue(() => CbpconferId); }
            set { SetValue(() => CbpconferId, value); }
        }

        /// <summary>
        /// 业务代码
        /// </summary>
        public ObservableCollection<ConfigItem> RefbusiCodes
        {
            get { return GetValue(() => RefbusiCodes); }
            set { SetValue(() => RefbusiCodes, value); }
        }

        /// <summary>
        /// 选择的业务代码
        /// </summary>
        public string RefbusiCode
        {
            get { return GetValue(() => RefbusiCode); }
            set
            {
                // The callback given to SetValue drops the meeting number and base rate entered
                // for the previous business code and then requeries the lendable amount, so values
                // from one code are not sent with another.
                SetValue(() => RefbusiCode, value,
                    async () =>
                    {
                        CbpconferId = string.Empty;
                        RefbaseRate = null;

                        await UpdateEnableAmount();
                    });
            }
        }

        /// <summary>
        /// 融券前资金不足基准利率
        /// </summary>
        public double? RefbaseRate
        {
            get { return GetValue(() => RefbaseRate); }
            set { SetValue(() => RefbaseRate, value); }
        }

        #endregion

        #region Implement EntrustPanel

        /// <summary>
        /// Sends the exchange and code to RefStockCodeConfirm and returns its reply unchanged;
        /// OnQuoteCodeSelected reads HasError to decide whether the code is accepted.
        /// </summary>
        protected override async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode)
        {
            var request = new RefcodeCheckRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
            };

            return await ((PTradeApi)SecuUser.Api).RefStockCodeConfirm(request);
        }

        protected override async Task OnQuoteCodeSelected()
        {
            // A null QuoteCode leaves the panel untouched. The exchange type is derived from the
            // market code first because both the code check and the later amount query send it.
            if (QuoteCode != null)
            {
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);

                PublistQuoteCodeMessage(QuoteCode);

                // 检查代码是否可交易, 正确及更新代码说明
                var inputConfirm = await CheckStockCode(ExchangeType, QuoteCode.ProdCode);
                // When the code is rejected, the input is cleared, the error is shown, focus
                // returns to the stock code box, and no stock info is loaded.
                if (inputConfirm.HasError)
                {
                    ClearInput();

                    MessageBox.Error(inputConfirm.ErrorInfo, ErrorInfoType.Entrust);
                    FocusedElement = FocusedElement.StockCode;
                    return;
                }
                await InitialStockCodeInfo(inputConfirm.Response);
            }
        }

        protected override void ClearAuxiliary()
        {
            InputConfirmResult = null;
            EnableAmount = null;
        }

        /// <summary>
        /// Fills the panel from the confirmed code, sets the amount unit and interval, and ends
        /// with the lendable-amount query so EnableAmount matches the new code.
        /// </summary>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();

            await UpdateEnableAmount();
        }

        protected override async Task UpdateEnableAmount()
        {
            var request = new RefLendAmountQryRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode
            };

            var reply = await ((PTradeApi)SecuUser.Api).QueryRefLendAmount(request);
            // On error EnableAmount keeps its previous value; only ClearAuxiliary resets it to
            // null.
            if (!reply.HasError)
            {
                EnableAmount = reply.Response.EnableAmount;
            }
        }

        protected override void InitialEntrustProps()
        {
            var re_content = Global.SystemConfig["REF_NORMAL_INFO"]["CONTENT"].Items;
            var ls = new List<ConfigItem>();
            // Keeps items whose key occurs anywhere inside "01245", so "01", "12", "24", "45" and
            // single digits all pass; each kept item is copied into a new ConfigItem carrying only
            // Key and Name.
            ls = re_content.Where(t => "01245".Contains(t.Key)).Select(c => new ConfigItem() { Key = c.Key, Name = c.Name }).ToList();
            RefbusiCodes =ls.GoObservableCollection();
            // Defaults to the first kept item, which also fires the reset callback on RefbusiCode;
            // if no item matched, the [0] index throws.
            RefbusiCode = RefbusiCodes[0].Key;
        }

        protected override bool CheckInput()
        {
            // Short-circuits left to right, so the business-code check runs only after the code
            // and amount checks pass.
            return CheckStockCode() && CheckEntrustAmount() && CheckRefbusiInput();
        }

        protected override bool ConfirmEntrust()
        {
            // Copies the panel values into a new dialog model; a null amount or base rate is shown
            // as 0, the same value Entrust sends.
            var confirmWindow = new RefEntrustConfirmViewModel
            {
                EntrustBS = '1',
                ExchangeType = ExchangeType,
                StockCode = QuoteCode.ProdCode,
                StockName = StockName,
                EntrustAmount = EntrustAmount??0,
                RefTerm = RefTerm,
                RefbusiCode = RefbusiCode,
                RefbaseRate = RefbaseRate??0,
            };

            // ShowDialog yields a nullable bool, so a false or null result counts as declined.
            return WindowManager.ShowDialog(confirmWindow, null, true, false) == true;
        }

        protected override async Task OnEntrust()
        {
            if (CheckInput())
            {
                // Validation and confirmation come before the IsWaiting guard, so an invalid or
                // declined order never marks the panel busy.
                if (NeedConfirmEntrust && !ConfirmEntrust())
                    return;

                if (IsWaiting)
                    return;
                // IsWaiting blocks a second submission while the request is pending, and the
                // finally block resets it even if Entrust throws.
                IsWaiting = true;

                try
                {
                    var reply = await Entrust();
                    if (reply.HasError)
                    {
                        Utility.PlaySound(EntrustFailedSoundFile);
                        MessageBox.Error(reply.ErrorInfo, ErrorInfoType.Entrust);
                    }
                    else
                    {
                        UpdateEntrustQueryInfo();

                        Utility.PlaySound(EntrustSuccessSoundFile);
                        if (NeedNotifyEntrustSuccess)
                            NotifyEntrustSuccess(reply);

                        // With both flags set, the code itself is cleared. Otherwise the inputs
                        // may be cleared but the code stays and its confirm result is refreshed.
                        if (NeedClearInput && NeedClearCode)
                        {
                            ClearCode();
                        }
                        else
                        {
                            if (NeedClearInput)
                                ClearInput();

                            await UpdateInputConfirmResult();
                        }
                    }
                }
                finally
                {
                    IsWaiting = false;
                }
            }
        }

        /// <summary>
        /// A null EntrustAmount or RefbaseRate is sent as 0. CbpconferId goes as it is, which is
        /// empty right after a business-code change.
        /// </summary>
        protected override async Task<Reply> Entrust()
        {
            var request = new RefStkLendRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustAmount = EntrustAmount??0,
                RefTerm = RefTerm,
                CbpconferId = CbpconferId,
                RefbusiCode = RefbusiCode,
                RefbaseRate =RefbaseRate??0 ,
            };

            return await ((PTradeApi)SecuUser.Api).RefStkLendAsync(request);
        }

        protected override void UpdateEntrustQueryInfo()
        {
            var message = new AHStockRefreshMessage()
            {
                GroupId = GroupId,
                Source = this,
                Mode = 1,
            };
            // Subscribers to PubSubEvent<AHStockRefreshMessage> receive this panel's GroupId and
            // the instance itself as Source.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // Assumes the reply from Entrust is a Reply<RefStkLendResponse>; any other type makes
            // the as-cast yield null, and reading Response then throws.
            var refstkResponse = (reply as Reply<RefStkLendResponse>).Response;
            MessageBox.Success(string.Format("06", GetEntrustNoView(refstkResponse.EntrustNo)), "07");
        }

        #endregion        

        /// <summary>
        /// Only business code "02" needs extra input: a non-empty meeting number and a base rate
        /// that is neither null nor 0. The first missing value shows a message and fails the check.
        /// </summary>
        private bool CheckRefbusiInput()
        {
            // 融资会议号
            if (RefbusiCode == "02")
            {
                if (string.IsNullOrEmpty(CbpconferId))
                {
                    MessageBox.Info("03", "04");
                    return false;
                }
                // 融资基准利率
                if (RefbaseRate == null || RefbaseRate == 0)
                {
                    MessageBox.Info("05", "04");
                    return false;
                }            
            }

            // Every other business code passes without further checks.
            return true;
        }
    }
}
