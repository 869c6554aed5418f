/*
 * Handles quick-entrust actions in a partial view model: it switches to the buy or sell side after
 * a withdraw succeeds, copies a quote code between the buy and sell panels, and submits a buy or
 * sell order. StartEntrust runs a fixed sequence of checks, and any one of them can stop the
 * order. It then submits, shows an error or starts follow-up queries, and clears the waiting flag
 * for the side. StartSubscribeQuote queries the quote type for the buy side and then the sell
 * side, and stops the refresh timer afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class QuickEntrustViewModel : ToolPlugin
    {
        /// <summary>
        /// 双击快捷键成功，打开对应的phwd窗口
        /// </summary>
        /// <param name="message">撤单消息</param>
        public async void OpenPhwdWindowByWithdrawSuccessHandle(WithdrawSuccessMessage message)
        {
            // The double-key setting takes precedence. The single-key setting is read only when
            // the double-key setting is off, and when both are off the message is ignored.
            bool isDoubleClick = SettingService.Read<bool>(SettingKeys.IsDoubleKeyboardSwitch);
            if (isDoubleClick)
            {
                // Securities withdraw entries are checked first. Margin entries are used only when
                // the securities list is null or empty, and when both are empty nothing happens.
                if (message.SecuWithdrawInfos != null && message.SecuWithdrawInfos.Count > 0)
                {
                    var shortcut = new Shortcut();
                    var withdrawInfos = message.SecuWithdrawInfos;
                    if (withdrawInfos.Count > 1)
                    {
                        // With several withdrawn orders, one sell ('2') is enough to pick Sell.
                        // For example, directions '1','2','1' give Sell, while '1','1' give Buy.
                        shortcut.Key = withdrawInfos.Any(w => w.EntrustBS == '2') ? KeyConstant.Sell : KeyConstant.Buy;
                    }
                    else
                    {
                        // With a single entry, only '1' maps to Buy; '2' or any other character
                        // maps to Sell.
                        shortcut.Key = withdrawInfos[0].EntrustBS == '1' ? KeyConstant.Buy : KeyConstant.Sell;
                    }
                    // Only Key is set on the shortcut, so HandleShortcut decides the side from the
                    // key alone.
                    await this.HandleShortcut(shortcut);                    
                }
                else if (message.MarginWithdrawInfos != null && message.MarginWithdrawInfos.Count > 0)
                {
                    var shortcut = new Shortcut();
                    var MarginWithdrawInfos = message.MarginWithdrawInfos;
                    if (MarginWithdrawInfos.Count > 1)
                    {
                        // Applies the same any-sell rule as the securities branch to margin
                        // entries.
                        shortcut.Key = MarginWithdrawInfos.Any(w => w.EntrustBS == '2')
                            ? KeyConstant.Sell
                            : KeyConstant.Buy;
                    }
                    else
                    {
                        shortcut.Key = MarginWithdrawInfos[0].EntrustBS == '1' ? KeyConstant.Buy : KeyConstant.Sell;
                    }
                               
                    await this.HandleShortcut(shortcut);                    
                }
            }
            else
            {
                // In single-key mode the focus is set directly instead of going through
                // HandleShortcut.
                bool isSingleClick = SettingService.Read<bool>(SettingKeys.IsSingleKeyboardSwitch);
                if (isSingleClick)
                { 
                    if (message.SecuWithdrawInfos != null && message.SecuWithdrawInfos.Count > 0)
                    {
                        var shortcut = new Shortcut();
                        var withdrawInfos = message.SecuWithdrawInfos;
                        if (withdrawInfos.Count > 1)
                        {
                            // Same rule as above: any sell among several entries focuses the sell
                            // block.
                            FocusedElement =  withdrawInfos.Any(w => w.EntrustBS == '2') ? FocusedElement.Sell : FocusedElement.Buy;
                        }
                        else
                        {
                            FocusedElement = withdrawInfos[0].EntrustBS == '1' ? FocusedElement.Buy : FocusedElement.Sell;
                        }                      
                        
                    }
                    else if (message.MarginWithdrawInfos != null && message.MarginWithdrawInfos.Count > 0)
                    {
                        var shortcut = new Shortcut();
                        var MarginWithdrawInfos = message.MarginWithdrawInfos;
                        if (MarginWithdrawInfos.Count > 1)
                        {
                            FocusedElement = MarginWithdrawInfos.Any(w => w.EntrustBS == '2') ? FocusedElement.Sell : FocusedElement.Buy;
                        }
                        else
                        {
                            FocusedElement = MarginWithdrawInfos[0].EntrustBS == '1' ? FocusedElement.Buy : FocusedElement.Sell;
                        }                                                 
                    }
                }
            }            
        }

        #region Switch focus between buy and sell entrust block
        /// <summary>
        /// Update shortcut key focused between buy and sell entrust block 
        /// </summary>
        /// <param name="entrustBs">
        /// Entrust direction. ('1' for Buy, '2' for Sell)
        /// </param>
        private async Task ResetFocusedElementByEntrustbs(char entrustBs)
        {
            // The market-hours check for the side runs before the price sync and the focus change.
            await CheckMarketHoursFlag(entrustBs);

            if (IsStockCodeRelation)
            {
                SyncEntrustPrice();
            }
            // Any character other than '1' is treated as sell. When that side has no stock code,
            // the side's default element gets focus; otherwise DefaultBuyFocus or DefaultSellFocus
            // chooses it.
            FocusedElement = entrustBs == '1' ?
                (StockCodeBuy == null ? FocusedElement.DefaultBuy : DefaultBuyFocus()) :
                (StockCodeSell == null ? FocusedElement.DefaultSell : DefaultSellFocus());
        }
        #endregion

        #region Child window methods
        /// <summary>
        /// Jump the cell by changing the code
        /// </summary>
        public async void CodeJumpInfo()
        {
            // A focused sell panel takes the buy side's code, and otherwise the buy panel takes
            // the sell side's code. HasQuoteCode on the source side is checked before its
            // QuoteCode is read.
            if (FocusedPanel == FocusedPanel.SellPanel)
            {
                if (!HasQuoteCode('1'))
                {
                    return;
                }
                // A new QuoteCode is built, so the two sides do not hold the same instance. Only
                // ProdCode and MarketCode are carried over.
                QuoteCodeSell = new QuoteCode
                {
                    ProdCode = QuoteCodeBuy.ProdCode,
                    MarketCode = QuoteCodeBuy.MarketCode
                };
                StockCodeSell = QuoteCodeSell.ProdCode;

                // The market-hours check runs for the side that just received the code.
                await CheckMarketHoursFlag('2');
            }
            else
            {
                if (!HasQuoteCode('2'))
                {
                    return;
                }
                QuoteCodeBuy = new QuoteCode
                {
                    ProdCode = QuoteCodeSell.ProdCode,
                    MarketCode = QuoteCodeSell.MarketCode
                };
                StockCodeBuy = QuoteCodeBuy.ProdCode;

                await CheckMarketHoursFlag('1');
            }
        }
        #endregion
        
        #region Entrust
        /// <summary>
        /// Start entrust for buy or sell
        /// </summary>
        /// <param name="entrustBs">
        /// Entrust direction. ('1' for Buy, '2' for Sell)
        /// </param>
        public async Task StartEntrust(char entrustBs)
        {           
            //Fail to pass entrust jump judgment
            if (!Validate_Order(entrustBs))
            {
                return;
            }
            //Fail to pass EntrustType_IsLogined
            if (!EntrustType_IsLogined(entrustBs))
            {
                return;
            }

            // The buy amount is recalculated from the price, so the sell-side input field value is
            // only kept for sells. A buy needs EntrustPriceBuy to have a value here, or .Value
            // throws.
            int count = EntrustAmountSell ?? 0;
            if (entrustBs == '1')
            {
                count = await GetEntrustAmountBuy(EntrustPriceBuy.Value);
            }
            //Fail to pass StockBuyLssue
            if (!StockBuyLssue(entrustBs))
            {
                return;
            }
            // Because of short-circuit evaluation, the price check is not called at all when it is
            // disabled. The amount and confirm checks below work the same way.
            if (IsPriceCheckEnabled() && !Entrust_Price_UpDown(entrustBs))
            {
                return;
            }
            // Receives count, so for a buy it checks the amount recalculated from the price, not
            // the sell field.
            if (IsAmountCheckEnabled() && !VerifyEntrustAmount(entrustBs, count))
            {
                return;
            }
            if (!Entent_Price_Validate(entrustBs))
            {
                return;
            }
            // The confirm dialog comes after every validation, so it shows only orders that passed
            // them.
            if (IsConfirmEnabled() && !EntrustConfirmDisplay(entrustBs, count))
            {
                return;
            }

            BuyAdvanceInfos(entrustBs);
            _quickInputExponent = null;

            // The entrust type of the chosen side is stored before SubmitEntrust runs.
            _entrustType = entrustBs == '1' ? EntrustTypeBuy.EntrustType : EntrustTypeSell.EntrustType;
            // Both the entrust type and count are settled before submission.
            var reply = await SubmitEntrust(entrustBs, count);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Properties.Resources.ErrorInformation);
            }
            else
            {
                OnEntrustSucceed(reply);
                if (IsAdvFromShou())
                {
                    EntrustSucceedCallBack(reply);
                }
                // Percent-of-holding amounts with the market full-cancel-remain match type query
                // orders. Percent-of-holding with any other match type queries positions, and
                // other amount types query neither.
                if (EntrustAmountTypeIsPercentHold() && IsEntrustMatchTypeIsMarketFullCancelRemain())
                {
                    BeginQryOrders(entrustBs);
                }
                else if (EntrustAmountTypeIsPercentHold())
                {
                    BeginQryPositions(entrustBs);
                }
                // History is recorded for every successful reply.
                BeginRecordHistory();
            }

            // This runs after both failed and successful submissions and switches to the opposite
            // side: a buy sends Sell and a sell sends Buy.
            if (SettingService.Read<bool>(SettingKeys.IsSingleStockCustomShortcutKeySwitch))
            {
                var shortcut = new Shortcut
                {
                    Key = entrustBs == '1' ? KeyConstant.Sell : KeyConstant.Buy
                };
                await this.HandleShortcut(shortcut);                
            }

            // The waiting flag is cleared only when the method gets this far. An early return from
            // a check leaves it unchanged.
            if (entrustBs == '1')
            {
                IsWaitingBuy = false;
            }
            else
            {
                IsWaitingSell = false;
            }
        }
        #endregion

        #region Subscribe quote
        /// <summary>
        /// Exceptions are caught here because an async void method gives its caller no task to
        /// observe.
        /// </summary>
        public async void StartSubscribeQuote()
        {
            try
            {
                //Get buy-sell quote type
                await QueryQuoteType('1');
                // The sell query starts only after the buy query completes, and it is skipped if
                // the buy query throws.
                await QueryQuoteType('2');
            }
            catch (Exception ex)
            {
                // Only the exception message is logged.
                LogHelper.LogError(string.Format("Subscribe quote failed: {0}", ex.Message), null);
            }
            finally
            {
                // The timer is stopped on success and on failure alike.
                _refreshTimer.Stop();
            }
        }
        #endregion
    }
}
