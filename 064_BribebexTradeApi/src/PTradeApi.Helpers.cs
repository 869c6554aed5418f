using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetStockAccount(string i)
        {
            var exchangeType = i;
            
            // An unloaded account list yields an empty string rather than an exception, the same
            // as no match.
            if (StockAccountInfos == null)
            {
                var empty = string.Empty;
                return empty;
            }

            var accounts = StockAccountInfos.Where(s => s.ExchangeType == exchangeType);

            if (!(accounts.Count() != 0))
            {
                var none = string.Empty;
                return none;
            }

            if (!(accounts.Count() != 1))
            {
                var single = accounts.First();
                return single.StockAccount;
            }

            // With several accounts and none flagged main, the first in StockAccountInfos order is
            // used.
            if (!accounts.Any(s => s.MainFlag == '1'))
            {
                var first = accounts.First();
                return first.StockAccount;
            }

            // Reached only with two or more matches and at least one MainFlag '1', so First never
            // throws; the first main account wins if several are flagged.
            var main = accounts.First(s => s.MainFlag == '1');

            return main.StockAccount;
        }

        /// <summary>
        /// Whether this API keys an order by the counter's number alone, as the order query of the
        /// API that hands its calls on to it (UFTApi) keys its rows; else by number and exchange.
        /// </summary>
        internal bool KeyedByNumber { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatMessage(string i, string o)
        {
            var format = KeyedByNumber ? "{0}" : @"{0}&{1}";
            var message = string.Format(format, i, o);
            return message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFirstSegment(string i)
        {
            var text = i;
            // A null input yields null; text without '&' or ':' comes back whole. The order lists
            // key an order by "number&exchange" (FormatMessage) or by its number alone.
            return text?.Split('&', ':')[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtractEntrustNo(IT2UnPacker i)
        {
            var unpacker = i;
            var entrustNo = UfxCallback.GetEntrustNo(unpacker);
            return entrustNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtractWithdrawNo(IT2UnPacker i)
        {
            var unpacker = i;
            var withdrawNo = UfxCallback.GetWithdrawNo(unpacker);
            return withdrawNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReplyWithError(Reply i)
        {
            var reply = i;
            reply.SetError("批量报单超过最大限制，请拆分批量报单");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DetectReloginRequired(string i)
        {
            // The flag is only ever set here, never cleared, so once a matching text is seen later
            // messages are not checked again.
            if (!ReloginRequired)
            {
                // Any one of these colour words anywhere in the text is enough to set the flag.
                if (i.Contains("蓝色") || i.Contains("黄色") || i.Contains("红色") || i.Contains("黑色"))
                {
                    ReloginRequired = true;
                }
            }
        }
    }
}
