/*
 * Converts option-trading data between the counter's single-character codes and exchange types and
 * the platform's enums and market codes. Most helpers read counter values, and the "Erly" helpers
 * and the CoveredFlag overload go the other way. QueryOptionCodes waits for the option user's
 * contract dictionary to be loaded, then copies every contract still unexpired into platform
 * items. UpdateOptionEntrust turns one counter entrust record into an OptionEntrustItem, stamps it
 * with the option user's fund account and raises OptionEntrustReturn. Exchange-type translation
 * depends on FutuUser's API type: CTP codes go through an extra dictionary mapping.
 */
using SELLAFEN;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    public partial class DataApi : IDataApi
    {
        //将柜台返回委托状态转换为平台委托状态
        private EntrustStatus GetEntrustState(char status)
        {
            // Digits '0' to '9' each map to one status, for example '7' gives partsuccess and '9'
            // gives invalid; any other character, including a blank, falls to nt_other.
            switch (status)
            {
                case '0':
                    {
                        return EntrustStatus.EntrustState_nt_nottouch;
                    }
                case '1':
                    {
                        return EntrustStatus.EntrustState_nt_waitreport;
                    }
                case '2':
                    {
                        return EntrustStatus.EntrustState_nt_reported;
                    }
                case '3':
                    {
                        return EntrustStatus.EntrustState_nt_reported_waitcancel;
                    }
                case '4':
                    {
                        return EntrustStatus.EntrustState_nt_part_waitcancel;
                    }
                case '5':
                    {
                        return EntrustStatus.EntrustState_nt_part_cancel;
                    }
                case '6':
                    {
                        return EntrustStatus.EntrustState_nt_cancel;
                    }
                case '7':
                    {
                        return EntrustStatus.EntrustState_nt_partsuccess;
                    }
                case '8':
                    {
                        return EntrustStatus.EntrustState_nt_success;
                    }
                case '9':
                    {
                        return EntrustStatus.EntrustState_nt_invalid;
                    }
                default:
                    {
                        return EntrustStatus.EntrustState_nt_other;
                    }
            }
        }
        //将柜台方向转换为平台方向
        private FuturesDirection GetFuturesDirection(char direction)
        {
            // Only uppercase 'O' and 'C' are recognised, so a lowercase or blank code yields
            // nt_other.
            if (direction == 'O')
            {
                return FuturesDirection.FuturesDirection_nt_opening;
            }

            if (direction == 'C')
            {
                return FuturesDirection.FuturesDirection_nt_closing;
            }
            else
            {
                return FuturesDirection.FuturesDirection_nt_other;
            }
        }
        /// <summary>
        /// Inverse of GetFuturesDirection: opening and closing give 'O' and 'C', and anything else
        /// gives 'X', which GetFuturesDirection reads back as nt_other, so all three values survive
        /// a round trip.
        /// </summary>
        private char GetErlyDirection(FuturesDirection direction)
        {
            if (direction == FuturesDirection.FuturesDirection_nt_opening)
            {
                return 'O';
            }
            else if (direction == FuturesDirection.FuturesDirection_nt_closing)
            {
                return 'C';
            }
            else
            {
                return 'X';
            }
        }
        /// <summary>
        /// Any character other than 'C', including unknown or blank codes, is treated as a put;
        /// GetErlyOptionType instead keys on '1' for a call.
        /// </summary>
        private OptionType GetOptionType(char optionType)
        {
            if (optionType == 'C')
            {
                return OptionType.OptionType_nt_Call;
            }
            else
            {
                return OptionType.OptionType_nt_Put;
            }
        }
        /// <summary>
        /// Only 'E' gives European style; every other code defaults to American.
        /// </summary>
        private OptionStyle GetOptionModel(char optionModel)
        {
            if (optionModel == 'E')
            {
                return OptionStyle.nt_Europe;
            }
            else
            {
                return OptionStyle.nt_America;
            }
        }
        /// <summary>
        /// '0' is buy and '1' is sell; any other code, not just a dedicated one, becomes cover.
        /// </summary>
        private OptionHoldDirection GetOptionHoldDirection(char optionDirection)
        {
            if (optionDirection == '0')
            {
                return OptionHoldDirection.nt_Buy;
            }
            else if (optionDirection == '1')
            {
                return OptionHoldDirection.nt_Sell;
            }
            else
            {
                return OptionHoldDirection.nt_Cover;
            }
        }
        /// <summary>
        /// Only '1' counts as covered; every other character is not covered.
        /// </summary>
        private CoveredFlag GetCoveredFlag(char coveredFlag)
        {
            if (coveredFlag == '1')
            {
                return CoveredFlag.nt_Covered;
            }
            else
                return CoveredFlag.nt_NoCovered;
        }

        /// <summary>
        /// Reverse of the char overload: not covered is written as a space rather than '0', which
        /// the char overload still reads back as nt_NoCovered.
        /// </summary>
        private char GetCoveredFlag(CoveredFlag coverFlag)
        {
            if (coverFlag == CoveredFlag.nt_Covered)
                return '1';
            else
                return ' ';
        }
        /// <summary>
        /// Same result as GetOptionType, but the call code here is '1' rather than 'C'; any other
        /// character gives a put.
        /// </summary>
        private OptionType GetErlyOptionType(char optionType)
        {
            if (optionType == '1')
            {
                return OptionType.OptionType_nt_Call;
            }
            else
            {
                return OptionType.OptionType_nt_Put;
            }
        }
        private string GetMarketCode(string exchangeType)
        {
            // For a CTP counter the exchange type is first mapped to its HS form under the
            // "ExchangeType" dictionary key, so that the market-code lookup always receives the HS
            // form.
            if (FutuUser.Api.ApiType == ApiType.CTP)
            {
                exchangeType = FutuDictionaryHelper.CTP2HS<string>("ExchangeType", exchangeType);
            }
            return MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);
        }
        private string GetErlyExchangeType(string marketCode)
        {
            // Runs the steps of GetMarketCode in reverse order: market code to HS exchange type
            // first, then HS to CTP only when the counter is CTP.
            marketCode = MarketExchangeTypeHelper.MarketCodeToExchangeType(marketCode);
            if (FutuUser.Api.ApiType == ApiType.CTP)
            {
                marketCode = FutuDictionaryHelper.HS2CTP<string>("ExchangeType", marketCode);
            }
            return marketCode;
        }
        public OptionUser OptionUser
        {
            get
            {
                return optionUser;
            }
            set
            {
                optionUser = value;
            }
        }
        /// <summary>
        /// 查询期权合约
        /// </summary>
        /// <returns></returns>
        public List<SELLAFEN.OptionCodeItem> QueryOptionCodes()
        {
            // Polls every 50 ms with no timeout, so the caller blocks until the trade data has
            // loaded the contract dictionary.
            while (OptionUser.TradeData.AllOptionCodeDic == null)
            {
                Thread.Sleep(50);
            }
            List<SELLAFEN.OptionCodeItem> allOptionCode = new List<SELLAFEN.OptionCodeItem>();
            foreach (OptionQryOptionCodeResponse optionCode in OptionUser.TradeData.AllOptionCodeDic.Values)
            {
                // Dates are compared as yyyyMMdd integers, whose numeric order matches calendar
                // order, so a contract whose end date is today is still included.
                if (optionCode.EndDate >= int.Parse(DateTime.Now.ToString("yyyyMMdd")))
                {
                    SELLAFEN.OptionCodeItem optionItem = new SELLAFEN.OptionCodeItem();
                    // Maps the exchange type with the helper directly rather than through
                    // GetMarketCode, so no CTP translation is applied here.
                    optionItem.ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(optionCode.ExchangeType);
                    optionItem.OptionCode = optionCode.OptionCode;
                    optionItem.ContractCode = optionCode.ContractCode;
                    optionItem.OptionName = optionCode.OptionName;
                    // Uses the 'C' for call mapping, not the '1' mapping of GetErlyOptionType.
                    optionItem.OptionType = GetOptionType(optionCode.OptionType);
                    optionItem.StockCode = optionCode.StockCode;
                    optionItem.AmountPerHand = optionCode.AmountPerHand;
                    optionItem.OptionMode = GetOptionModel(optionCode.OptionMode);
                    optionItem.ExercisePrice = optionCode.ExercisePrice;
                    optionItem.PriceStep = optionCode.PriceStep;
                    optionItem.BeginDate = optionCode.BeginDate;
                    optionItem.EndDate = optionCode.EndDate;
                    optionItem.ExeBeginDate = optionCode.ExeBeginDate;
                    optionItem.ExeEndDate = optionCode.ExeEndDate;
                    allOptionCode.Add(optionItem);
                }
            }
            return allOptionCode;
        }





        /// <summary>
        /// 期权委托回报
        /// </summary>
        public event OptionEntrustReturnEventHandler OptionEntrustReturn
        {
            add
            {
                // Subscribers are combined into the optionEntrustReturn delegate; in this code
                // UpdateOptionEntrust is what invokes it.
                optionEntrustReturn += value;
            }
            remove
            {
                optionEntrustReturn -= value;
            }
        }
        /// <summary>
        /// 更新期权委托
        /// </summary>
        /// <param name="entrust"></param>
        public void UpdateOptionEntrust(OptionQryEntrustResponse entrust)
        {
            // With no option user or no record, the method returns without building an item or
            // raising the event.
            if (OptionUser == null || entrust == null)
            {
                return;
            }
            OptionEntrustItem item = new OptionEntrustItem();
            item.BatchNo = entrust.BatchNo;
            // The counter sends the entrust number as text; text that is not an integer makes
            // int.Parse throw a FormatException.
            item.EntrustNo = int.Parse(entrust.EntrustNo);
            item.ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(entrust.ExchangeType);
            item.OptionCode = entrust.OptionCode;
            item.ContractCode = entrust.ContractCode;
            item.StockCode = entrust.StockCode;
            item.EntrustBS = UfxEntrustBSTranslate(entrust.EntrustBS);
            // Open/close flags other than 'O' and 'C' arrive at subscribers as nt_other.
            item.EntrustOC = GetFuturesDirection(entrust.EntrustOC);
            item.CoveredFlag = GetCoveredFlag(entrust.CoveredFlag);
            item.OptionName = entrust.OptionName;
            item.EntrustAmount = entrust.EntrustAmount;
            item.EntrustPrice = entrust.EntrustPrice;
            item.BusinessAmount = entrust.BusinessAmount;
            item.BusinessPrice = entrust.BusinessPrice;
            item.BusinessBalance = entrust.BusinessBalance;
            item.WithdrawAmount = entrust.WithdrawAmount;
            item.EntrustStatus = GetEntrustState(entrust.EntrustStatus);
            item.CancelInfo = entrust.CancelInfo;
            item.EntrustTime = entrust.EntrustTime;
            // The account comes from the current option user, not from the entrust record.
            item.AccountID = OptionUser.FundAccount;
            // Copying the delegate to a local means a subscriber removed after the null check
            // cannot turn the call into a null invocation.
            OptionEntrustReturnEventHandler handler = optionEntrustReturn;
            if (handler != null)
            {
                handler(item);
            }
        }
        public SecuUser SecuUser
        {
            get
            {
                return secuUser;
            }
            set
            {
                secuUser = value;
            }
        }

    }
}
