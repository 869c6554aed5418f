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
        private string GetStockAccount(string exchangeType)
        {
            // An unloaded account list yields an empty string rather than an exception, the same
            // as no match.
            if (StockAccountInfos == null)
            {
                return string.Empty;
            }

            var accounts = StockAccountInfos.Where(s => s.ExchangeType == exchangeType);

            if (!(accounts.Count() != 0))
            {
                return string.Empty;
            }

            if (!(accounts.Count() != 1))
            {
                return accounts.First().StockAccount;
            }

            // With several accounts and none flagged main, the first in StockAccountInfos order is
            // used.
            if (!accounts.Any(s => s.MainFlag == '1'))
            {
                return accounts.First().StockAccount;
            }

            // Reached only with two or more matches and at least one MainFlag '1', so First never
            // throws; the first main account wins if several are flagged.
            return accounts.First(s => s.MainFlag == '1').StockAccount;
        }

        /// <summary>
        /// Whether this API keys an order by the counter's number alone, as the order query of the
        /// API that hands its calls on to it (UFTApi) keys its rows; else by number and exchange.
        /// </summary>
        internal bool KeyedByNumber { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatMessage(string entrustNo, string exchangeType)
        {
            var format = KeyedByNumber ? "{0}" : @"{0}&{1}";
            return string.Format(format, entrustNo, exchangeType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFirstSegment(string key)
        {
            // A null input yields null; text without '&' or ':' comes back whole. The order lists
            // key an order by "number&exchange" (FormatMessage) or by its number alone.
            return key?.Split('&', ':')[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtractEntrustNo(IT2UnPacker unpacker)
        {
            return UfxCallback.GetEntrustNo(unpacker);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtractWithdrawNo(IT2UnPacker unpacker)
        {
            return UfxCallback.GetWithdrawNo(unpacker);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReplyWithError(Reply reply)
        {
            reply.SetError("批量报单超过最大限制，请拆分批量报单");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DetectReloginRequired(string message)
        {
            // The flag is only ever set here, never cleared, so once a matching text is seen later
            // messages are not checked again.
            if (!ReloginRequired)
            {
                // Any one of these colour words anywhere in the text is enough to set the flag.
                if (message.Contains("蓝色") || message.Contains("黄色") || message.Contains("红色") || message.Contains("黑色"))
                {
                    ReloginRequired = true;
                }
            }
        }
    }
}
