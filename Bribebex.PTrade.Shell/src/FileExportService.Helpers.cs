/*
 * Private helpers for FileExportService: they compute a bond's available amount by node type,
 * strip whitespace, translate characters through the shared _charMap, and total a securities
 * user's sell balances. MapChar only translates after InitCharMap has filled the map.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        private int GetBondAvailableAmount(NodeType nodeType, BondImpawnQryResponse bond)
        {
            // Fund and securities company nodes use EnableAmount as given; other nodes derive it,
            // e.g. PreInAmount 100 + StoreAmount 50 - PreOutAmount 30 = 120.
            if (nodeType == NodeType.FundCompany || nodeType == NodeType.SecuritiesCompany)
                return bond.EnableAmount;
            else
                return (bond.PreInAmount + bond.StoreAmount) - bond.PreOutAmount;
        }
        private string RemoveWhitespace(string text)
        {
            // Null or empty input yields an empty string, never null.
            if (string.IsNullOrEmpty(text))
                return "";
            // \s matches every whitespace character, including tabs and line breaks, so "a b\tc"
            // becomes "abc".
            return Regex.Replace(text, @"\s", "");
        }
        /// <summary>
        /// _charMap must be created before this runs, and a second call throws on the duplicate
        /// keys.
        /// </summary>
        private void InitCharMap()
        {
            _charMap.Add('0', '0');
            _charMap.Add('1', '0');
            _charMap.Add('2', '1');
            _charMap.Add('3', 'C');
            _charMap.Add('4', '2');
            _charMap.Add('5', '9');
            _charMap.Add('6', '7');
            _charMap.Add('7', '8');
            _charMap.Add('8', '5');
            _charMap.Add('9', '6');
        }
        private char MapChar(char source)
        {
            char mapped;
            // Characters absent from the map pass through unchanged.
            if (_charMap.TryGetValue(source, out mapped))
                return mapped;
            else
                return source;
        }

        private double GetNormalSellBalance(SecuUser secuUser)
        {
            var balance = 0.0;
            // Only securities company nodes accumulate anything; other node types return 0.
            if (secuUser.NodeType == NodeType.SecuritiesCompany)
            {
                foreach (var deal in secuUser.TradeData.DealDictionary)
                {
                    if (deal.Value.EntrustProp == "PT" && deal.Value.EntrustBS == '2')
                        balance += deal.Value.BusinessBalance;
                }
            }
            return balance;
        }
    }
}
