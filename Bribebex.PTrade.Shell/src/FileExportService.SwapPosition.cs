/*
 * Supplies the helpers for exporting swap positions. It builds an empty DataTable whose 36 columns
 * set the export layout, filters the contracts a swap node may use, maps position amounts and
 * flags to label strings, normalises stock codes and exchange types, and merges duplicate position
 * rows. GetContracts and GetAltExchangeType filter or swap values only for 子组合 nodes, and both
 * rely on the _swapUser field; GetContracts also keeps the cached _swapContracts list. Read<T> and
 * EditConfig both go through Config: Read<T> reads one item from the configuration opened via
 * N4em9PI9Pj(1228), and EditConfig copies an item from that configuration into a per-fund-account
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// 文件导出服务
    /// </summary>
    public partial class FileExportService
    {
        /// <summary>
        /// Builds a new table with no rows on each call. Columns are added in the listed order, so
        /// column indexes in the export follow this order, and DataTable rejects a repeated column
        /// name with DuplicateNameException.
        /// </summary>
        private DataTable CsvFile()
        {

            // The first and last columns take their type from the name returned for 15104, and the
            // 34 columns between them take it from 15806.
            return new DataTable()
            {
                Columns =
                {
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15092), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15104)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16146), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16158), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16172), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16184), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16202), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16220), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16238), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16254), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16270), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16282), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16292), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16302), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16318), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16332), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16342), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16358), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16374), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16008), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16390), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16410), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16432), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16452), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16468), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16484), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16500), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16516), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16536), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15956), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16548), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16568), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16584), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16600), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16616), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16632), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15806)) },
                    { smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15596), Type.GetType(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(15104)) }
                }
            };
        }
        /// <summary>
        /// Accepts a position only when both account strings are non-null and non-empty and both
        /// numbers are nonzero, so a negative amount still passes. currentAmount is a double
        /// compared exactly with 0: 0.0 fails, but 0.0001 passes.
        /// </summary>
        private bool Validate(string accountCode, string stockAccount, double currentAmount, int enableBalance)
        {
            if (string.IsNullOrEmpty(accountCode) || string.IsNullOrEmpty(stockAccount) || currentAmount == 0 || enableBalance == 0) return false;
            return true;
        }

        /// <summary>
        /// Returns the contracts of swap's trade data, minus those bound by relations when the node
        /// is a 子组合. The relation list comes from the _swapUser field, not from the swap parameter,
        /// and is cached in _swapContracts across calls.
        /// </summary>
        private List<SwapContractQryResponse> GetContracts(SwapUser swap, string swapId)
        {
            // ToList makes a new list, so the RemoveAll and Clear calls below change only the
            // returned list and leave the collection held by TradeData as it is.
            List<SwapContractQryResponse> contracts = swap.TradeData.GetContractInfos().ToList();
            // Other node types get the full contract list without any filtering.
            if (swap.SwapNodeType == SwapNodeType.子组合)
            {
                // Relations are loaded only while the cache is empty, so a filled cache is never
                // refreshed, and an empty source triggers a reload on every call.
                if (_swapContracts.Count == 0)
                {
                    _swapContracts = _swapUser.TradeData.SwapContractRelas.ToList();
                }
                if (_swapContracts.Count != 0)
                {
                    // In the 16648 mode, a contract is dropped when its ContractId equals the
                    // ContractId of any relation; in the 16668 mode, the same relation ContractId
                    // is matched against UltraContractId instead. Any other mode keeps every
                    // contract. Example: relations {A} and contracts A, B leave only B in the
                    // first mode.
                    if (contractRelaMode == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16648))
                    {
                        _swapContracts.ForEach(item => { contracts.RemoveAll(x => x.ContractId == item.ContractId); });
                    }
                    else if (contractRelaMode == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16668))
                    {
                        _swapContracts.ForEach(item => { contracts.RemoveAll(x => x.UltraContractId == item.ContractId); });
                    }
                }
                else
                {
                    // With no relations, the result is emptied in every mode except the 16700 one,
                    // which keeps the full list; the log entry below is written in both cases.
                    if (contractRelaMode != smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16700))
                    {
                        contracts.Clear();
                    }
                    // swapId appears only in this log message and has no effect on the returned
                    // list.
                    LogHelper.LogInfo(string.Format(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16726), swapId), smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16764));
                }
            }
            return contracts;
        }

        /// <summary>
        /// Maps a position to a label string from N4em9PI9Pj. Branches run in order and the first
        /// match wins, so the bsflag checks take precedence over the amount checks, and the amounts
        /// are tested only against 1 and 3. Example: the first childMode, currentAmount 1,
        /// enableAmount 3 and a bsflag not found in the 16814 string skip the first two branches
        /// and return the 16852 string.
        /// </summary>
        private string GetPositionBS(string childMode, int currentAmount, int enableAmount, int remainAmount, string bsflag)
        {
            if (childMode == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16798))
            {
                // string.Contains checks whether bsflag is a substring of the 16814 string, not
                // whether the two are equal. With currentAmount 1, remainAmount picks this branch
                // when it is 0 and the next branch when it is above 0; a negative remainAmount
                // falls through to the amount checks.
                if (smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16814).Contains(bsflag) && currentAmount == 1 && remainAmount == 0)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16828);
                }
                else if (smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16814).Contains(bsflag) && currentAmount == 1 && remainAmount > 0)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16840);
                }
                else if (currentAmount == 3 && enableAmount == 3)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16798);
                }
                else if (currentAmount == 1 && enableAmount == 3)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16852);
                }
                else if (currentAmount == 1 && enableAmount == 1)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16864);
                }
            }
            else if (childMode == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16806))
            {
                if (currentAmount == 3 && enableAmount == 3)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16806);
                }
                else if (currentAmount == 1 && enableAmount == 3)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16876);
                }
                else if (currentAmount == 1 && enableAmount == 1)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16888);
                }
            }
            // Fallback for an unknown childMode or unmatched amounts. It is the same string as the
            // first childMode value and as that mode's 3/3 result, so those three cases look
            // identical to a caller.
            return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16798);
        }

        /// <summary>
        /// Uses the same decision tree and branch order as GetPositionBS, but every branch reads a
        /// different lookup key, and the fallback has its own key instead of reusing a mode value.
        /// </summary>
        private string GetPositionBSInEvery(string childMode, int currentAmount, int enableAmount, int remainAmount, string bsflag)
        {
            if (childMode == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16798))
            {
                if (smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16814).Contains(bsflag) && currentAmount == 1 && remainAmount == 0)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16900);
                }
                else if (smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16814).Contains(bsflag) && currentAmount == 1 && remainAmount > 0)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16922);
                }
                else if (currentAmount == 3 && enableAmount == 3)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16944);
                }
                else if (currentAmount == 1 && enableAmount == 3)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16952);
                }
                else if (currentAmount == 1 && enableAmount == 1)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16966);
                }
            }
            else if (childMode == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16806))
            {
                if (currentAmount == 3 && enableAmount == 3)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16980);
                }
                else if (currentAmount == 1 && enableAmount == 3)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(16988);
                }
                else if (currentAmount == 1 && enableAmount == 1)
                {
                    return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17002);
                }
            }
            return smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17016);
        }

        /// <summary>
        /// Returns stockCode unchanged unless swap mode is on and the node is a 中泰母组合. In that case
        /// the text from the last '.' onward is dropped, and for the 17028 exchange type the
        /// remainder is left-padded with '0' to 5 characters. Example: "123.XY" becomes "123", then
        /// "00123" for that exchange type.
        /// </summary>
        private string GetPositionStockCode(string stockCode, string exchangeType)
        {
            string _stockCode = stockCode;
            if (_global.IsSwapMode && _swapUser.SwapNodeType == SwapNodeType.中泰母组合)
            {
                int index = _stockCode.LastIndexOf('.');
                // index > 0 leaves codes alone when they have no '.' or have one only at position
                // 0, so Substring never returns an empty code and padding applies only after a
                // suffix is cut.
                if (index > 0)
                {
                    _stockCode = _stockCode.Substring(0, index);
                    if (exchangeType == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17028))
                    {
                        // Codes of 5 or more characters are kept as they are and never shortened.
                        if (_stockCode.Length < 5)
                        {
                            _stockCode = _stockCode.PadLeft(5, '0');
                        }
                    }
                }
            }
            return _stockCode;
        }

        /// <summary>
        /// Replaces the exchange type for a 子组合 node only when IsMarket accepts exchangeType and
        /// stockCode is a key of ExchangeTypeDictionary. The stored tuple holds two alternatives:
        /// Item2 is used in the 14910 mode and Item1 in any other mode. In every other case,
        /// including a null _swapUser, which &amp;&amp; stops before it is dereferenced,
        /// exchangeType is returned as given.
        /// </summary>
        private string GetAltExchangeType(string stockCode, string exchangeType)
        {
            Tuple<string, string> result;
            if (_swapUser != null && _swapUser.SwapNodeType == SwapNodeType.子组合 && this.IsMarket(exchangeType) && _swapUser.TradeData.ExchangeTypeDictionary.TryGetValue(stockCode, out result))
            {
                if (altExchangeTypeMode == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(14910))
                {
                    return result.Item2;
                }
                else
                {
                    return result.Item1;
                }
            }
            return exchangeType;
        }

        /// <summary>
        /// Groups rows by ContractId, HoldType and SecurityCode, and groups keep the order in which
        /// each key first appears in positions. A group of one row passes through as the same
        /// object, while a larger group becomes a new row holding sums. Example: rows with
        /// CurrentAmount 100 and 200 and MarketValue 10 and 20 merge into CurrentAmount 300 and
        /// MarketValue 10.
        /// </summary>
        private List<SwapPositionQryResponse> MergePositions(List<SwapPositionQryResponse> positions)
        {
            var result = new List<SwapPositionQryResponse>();
            foreach (var group in positions.GroupBy(x => new { x.ContractId, x.HoldType, x.SecurityCode }))
            {
                if (group.Count() == 1)
                {
                    result.Add(group.First());
                }
                else
                {
                    var first = group.First();
                    // Only CostBalance, CurrentAmount and EnableAmount are summed; IncomeBalance,
                    // CostPrice, MarketValue and the other listed fields come from the first row,
                    // and any property not set here keeps its default value.
                    result.Add(new SwapPositionQryResponse
                    {
                        ContractId = first.ContractId,
                        AccountCode = first.AccountCode,
                        ExchangeType = first.ExchangeType,
                        SecurityCode = first.SecurityCode,
                        SecurityName = first.SecurityName,
                        CostBalance = group.Sum(x => x.CostBalance),
                        CurrentAmount = group.Sum(x => x.CurrentAmount),
                        EnableAmount = group.Sum(x => x.EnableAmount),
                        IncomeBalance = first.IncomeBalance,
                        HoldType = first.HoldType,
                        AssetProp = first.AssetProp,
                        CostPrice = first.CostPrice,
                        MarketValue = first.MarketValue,
                        StockAccount = first.StockAccount,
                        ParentContractId = first.ParentContractId,
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only when exchangeType exactly equals one of three strings, compared
        /// case-sensitively; null and any other value return false.
        /// </summary>
        private bool IsMarket(string exchangeType)
        {
            if (exchangeType == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17036)
                || exchangeType == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17044)
                || exchangeType == smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17056))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 从配置文件读取值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public T Read<T>(string path)
        {
            // Opens the configuration named by the 1228 string on every call, without caching it,
            // and looks up the item at path.
            var item = Config.Open(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(1228)).GetItem(path);
            if (item == null)
                return default(T);
            // A missing item and a value that ObjectHelper.CastTo falls back on both yield
            // default(T), so callers cannot tell an absent setting from one holding the default.
            return ObjectHelper.CastTo<T>(item.Value, default(T));
        }

        /// <summary>
        /// Copies the item found under the 14214 path of the main configuration into the
        /// per-account file under the 17156 name, then saves that file. Folder creation runs
        /// outside the try, so a failure there reaches the caller, while failures in opening,
        /// editing or saving are only logged.
        /// </summary>
        private void EditConfig()
        {
            var folderPath = string.Format(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17068), smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17086), _secuUser.FundAccount);   // 文件路径
            var ifd = Directory.Exists(folderPath);
            // CreateDirectory also creates any missing parent folders of folderPath.
            if (!ifd)
            {
                Directory.CreateDirectory(folderPath);
            }

            try
            {
                var configEdit = Config.Open(string.Format(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17130), folderPath, _secuUser.FundAccount));  // 需要编辑的目标文件路径
                var item = Config.Open(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(1228)).GetItem(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(14214));   // 需要编辑的内容
                configEdit.SetConfigItem(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17156), item);    // 进行编辑
                if (configEdit != null)
                {
                    // The save path is built the same way as the path that was opened, so the
                    // edited file is written back to where it was read from.
                    configEdit.Save(string.Format(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17130), folderPath, _secuUser.FundAccount));  // 目标文件
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller gets no signal that the
                // edit failed.
                LogHelper.LogException(ex, smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(17234));
            }
        }
    }
}
