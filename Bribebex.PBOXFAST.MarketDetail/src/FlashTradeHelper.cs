/*
 * Routes a quote to a modal quick-trade dialog according to its Mic: futures MICs open the futures
 * flash-trade view, option MICs open a FlashTradeViewModel, and every other Mic goes to a plugin
 * handler. Before a futures or option dialog opens, a missing login for that account type on the
 * shared Global triggers a boot dialog first, and a rejected login stops the call.
 * OpenOptionFlashTrade applies the same option login gate and then opens a dialog for two
 * contracts. All dialogs share one WindowManager.
 */
using System;
using System.Linq;
using System.Windows;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.MarketDetail
{
    /// <summary>
    /// Chooses the quick-trade dialog from the quote's MIC: the futures list, the option list,
    /// otherwise the plugin handler.
    /// </summary>
    public static class FlashTradeHelper
    {
        /// <summary>
        /// Resolved once, when the class is first used, so every call checks login state on the
        /// same Global instance.
        /// </summary>
        private static Global _global = IoC.Get<IGlobal>(null) as Global;
        private static WindowManager _windowManager = new WindowManager();
        /// <summary>
        /// Mic lookups are exact, case-sensitive matches; a Mic in neither array, or a null Mic,
        /// falls through to the plugin branch.
        /// </summary>
        private static string[] _futureMics = { "CCFX", "XSGE", "XDCE", "XZCE", "XINE" };
        private static string[] _optionMics = { "XSHO", "XSZO" };

        /// <summary>
        /// 显示快速交易窗口
        /// </summary>
        /// <param name="quoteCode"></param>
        /// <param name="entrustBS"></param>
        /// <param name="entrustPrice"></param>
        public static void OpenFlashTrade(QuoteCode quoteCode, char entrustBS, double entrustPrice)
        {
            // An incomplete quote is ignored silently, with no dialog and no message.
            if (quoteCode == null || string.IsNullOrEmpty(quoteCode.ProdCode) || string.IsNullOrEmpty(quoteCode.MarketCode))
            {
                return;
            }

            // Market codes beginning with "@" are also skipped without any dialog.
            if (quoteCode.MarketCode.StartsWith("@"))
            {
                return;
            }

            // The futures and plugin branches both receive this same object; the option branch
            // does not use it.
            var data = new FlashTradeData()
            {
                Quote = quoteCode,
                EntrustBs = entrustBS,
                EntrustPrice = entrustPrice
            };

            if (_futureMics.Contains(quoteCode.Mic))  //期货
            {
                if (_global.FutuUser == null)
                {
                    // The boot view is looked up under the name stored in the "ResetPassword"
                    // setting and set up for a futures login before it is shown.
                    var boot = IoC.Get<IBoot>(SettingService.Read<string>("ResetPassword"));
                    boot.IsFirst = false;
                    boot.SetOption(UserType.Futu);
                    var result = _windowManager.ShowDialog(boot, null, true);
                    // A null result counts as success here, unlike the option branch, which needs
                    // true.
                    if (result == false)
                    {
                        return;
                    }
                }
                // The view receives its parameters through GetParam before it is shown, so they
                // are in place when the dialog opens.
                var flashTrade = IoC.Get<IFlashTrade>("FutuFlashTradeView");
                flashTrade.GetParam(data);
                _windowManager.ShowDialog(flashTrade, null, true);
            }
            else if (_optionMics.Contains(quoteCode.Mic))  //期权
            {
                if (_global.OptionUser == null)
                {
                    var boot = IoC.Get<IBoot>(SettingService.Read<string>("ResetPassword"));
                    boot.IsFirst = false;
                    boot.SetOption(UserType.Option);
                    var result = _windowManager.ShowDialog(boot, null, true);
                    // Only an explicit true continues, so a false or a null result both cancel the
                    // trade.
                    if (result != true)
                    {
                        return;
                    }
                }
                // Options use a view model built directly instead of the FlashTradeData passed to
                // the other branches.
                var model = new FlashTradeViewModel(quoteCode.ProdCode, entrustBS, quoteCode.MarketCode, entrustPrice);
                // Shown modally, so the call does not return until the dialog closes.
                _windowManager.ShowDialog(model, null, true);
            }
            //以下为新增插件模式
            else
            {
                // Any Mic outside the two lists is handed to the plugin registered under
                // Constant.FLASH_HANDLER, which receives the same FlashTradeData through
                // UpdateParam.
                var model = IoC.Get<IPlugin>(Constant.FLASH_HANDLER);
                model.UpdateParam(data);
                _windowManager.ShowDialog(model, null, true);
            }
        }

        /// <summary>
        /// 期权与期货成交合约快速交易
        /// </summary>
        /// <param name="cQuote"></param>
        /// <param name="pQuote"></param>
        /// <param name="entrustBs"></param>
        public static void OpenOptionFlashTrade(QuoteCode cQuote, QuoteCode pQuote, char entrustBs)
        {
            // Same login gate as the option branch of OpenFlashTrade: only a true result from the
            // boot dialog lets the trade dialog open.
            if (_global.OptionUser == null)
            {
                var boot = IoC.Get<IBoot>(SettingService.Read<string>("ResetPassword"));
                boot.IsFirst = false;
                boot.SetOption(UserType.Option);
                var result = _windowManager.ShowDialog(boot, null, true);
                if (result != true)
                {
                    return;
                }
            }
            // pQuote contributes only its ProdCode, and the market code is taken from cQuote.
            var model = new FlashTradeViewModel(cQuote.ProdCode, pQuote.ProdCode, entrustBs, cQuote.MarketCode, '1');
            _windowManager.ShowDialog(model, null, true);
        }
    }
}
