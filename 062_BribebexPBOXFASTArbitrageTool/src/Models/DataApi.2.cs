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
            // Converts the option counter's status char. '0'..'9' map one to one onto the platform
            // states, and any other char becomes "other".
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
            // 'O' is open and 'C' is close. Every other char, including a blank, becomes "other"
            // rather than open.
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
        /// This is the reverse of GetFuturesDirection. Anything that is neither opening nor closing
        /// is sent as 'X', so force-close is not preserved in this direction.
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
        /// Only 'C' is a call and every other char is treated as a put. This differs from
        /// GetErlyOptionType and from the '0' test used for holdings, which use other codes for a
        /// call.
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
        /// Only 'E' is European; any other char, including unknown ones, becomes American.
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
        /// '0' is buy and '1' is sell. Every other char is taken as covered, so an unexpected code
        /// will show up as a covered position.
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
        /// Only '1' counts as covered.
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
        /// Not covered is sent as a space, not '0'. GetCoveredFlag(char) reads the space back as
        /// not covered, so the round trip holds.
        /// </summary>
        private char GetCoveredFlag(CoveredFlag coverFlag)
        {
            if (coverFlag == CoveredFlag.nt_Covered)
                return '1';
            else
                return ' ';
        }
        /// <summary>
        /// Buy/sell codes depend on the counter: SGIT uses '1' for buy, others use '0'. Any other
        /// char is read as sell, so a buy is never inferred from an unknown code.
        /// </summary>
        private EntrustBS GetEntrustBs(char entrustBs)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                if (entrustBs == '1')
                {
                    return EntrustBS.EntrustBS_nt_Buy;
                }
                else
                {
                    return EntrustBS.EntrustBS_nt_Sell;
                }
            }
            else
            {
                if (entrustBs == '0')
                {
                    return EntrustBS.EntrustBS_nt_Buy;
                }
                else
                {
                    return EntrustBS.EntrustBS_nt_Sell;
                }
            }
        }
        /// <summary>
        /// Reverse of GetEntrustBs for orders sent out. SGIT sends '1'/'2' and others send '0'/'1'.
        /// Under SGIT, GetEntrustBs reads '2' back as sell, so the round trip holds.
        /// </summary>
        private char ConverErlyEntrustBs(EntrustBS eBs)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                if (eBs == EntrustBS.EntrustBS_nt_Buy)
                {
                    return '1';
                }
                else
                {
                    return '2';
                }
            }
            else
            {
                if (eBs == EntrustBS.EntrustBS_nt_Buy)
                {
                    return '0';
                }
                else
                {
                    return '1';
                }
            }
        }
        /// <summary>
        /// Here '1' is a call; every other char is a put.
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
        /// <summary>
        /// The non-SGIT branch treats '2' as buy, unlike GetEntrustBs, where '0' is buy. Use this
        /// only for sources that code buy as '2'.
        /// </summary>
        private EntrustBS ConvertEntrustBs(char entrustBs)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                if (entrustBs == '1')
                {
                    return EntrustBS.EntrustBS_nt_Buy;
                }
                else
                {
                    return EntrustBS.EntrustBS_nt_Sell;
                }
            }
            else
            {
                if (entrustBs == '2')
                {
                    return EntrustBS.EntrustBS_nt_Buy;
                }
                else
                {
                    return EntrustBS.EntrustBS_nt_Sell;
                }
            }
        }
        /// <summary>
        /// SGIT codes open/close/force-close as '1'/'2'/'4'; other counters use '0'/'1'/'3'.
        /// Unknown codes default to opening.
        /// </summary>
        private FuturesDirection GetErlyEntrustDirection(char direction)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                switch (direction)
                {
                    case '1':
                        return FuturesDirection.FuturesDirection_nt_opening;
                    case '2':
                        return FuturesDirection.FuturesDirection_nt_closing;
                    case '4':
                        return FuturesDirection.FuturesDirection_nt_forcecloseing;
                    default:
                        return FuturesDirection.FuturesDirection_nt_opening;
                }
            }
            else
            {
                switch (direction)
                {
                    case '0':
                        return FuturesDirection.FuturesDirection_nt_opening;
                    case '1':
                        return FuturesDirection.FuturesDirection_nt_closing;
                    case '3':
                        return FuturesDirection.FuturesDirection_nt_forcecloseing;
                    default:
                        return FuturesDirection.FuturesDirection_nt_opening;

                }
            }
        }
        /// <summary>
        /// Reverse of GetErlyEntrustDirection. Any direction without a mapping, including "other",
        /// is sent as opening.
        /// </summary>
        private char GetConvertDirection(FuturesDirection direction)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                switch (direction)
                {
                    case FuturesDirection.FuturesDirection_nt_opening:

                        return '1';
                    case FuturesDirection.FuturesDirection_nt_closing:
                        return '2';
                    case FuturesDirection.FuturesDirection_nt_forcecloseing:
                        return '4';
                    default:
                        return '1';
                }
            }
            else
            {
                switch (direction)
                {
                    case FuturesDirection.FuturesDirection_nt_opening:
                        return '0';
                    case FuturesDirection.FuturesDirection_nt_closing:
                        return '1';
                    case FuturesDirection.FuturesDirection_nt_forcecloseing:
                        return '3';
                    default:
                        return '0';
                }
            }
        }
        /// <summary>
        /// Maps a counter order status, plus its submit status, to the platform status. Under
        /// FUTU_SGIT the codes follow the same '0'..'9' table as GetEntrustState; other counters
        /// use a different numbering, so the same char means a different state depending on the
        /// active ApiType.
        /// </summary>
        public EntrustStatus HandleFutuEntrustStatus(char status, char submitStatus)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                switch (status)
                {
                    case '0':
                        return EntrustStatus.EntrustState_nt_nottouch;
                    case '1':
                        return EntrustStatus.EntrustState_nt_waitreport;
                    case '2':
                        return EntrustStatus.EntrustState_nt_reported;
                    case '3':
                        return EntrustStatus.EntrustState_nt_reported_waitcancel;
                    case '4':
                        return EntrustStatus.EntrustState_nt_part_waitcancel;
                    case '5':
                        return EntrustStatus.EntrustState_nt_part_cancel;
                    case '6':
                        return EntrustStatus.EntrustState_nt_cancel;
                    case '7':
                        return EntrustStatus.EntrustState_nt_partsuccess;
                    case '8':
                        return EntrustStatus.EntrustState_nt_success;
                    case '9':
                        return EntrustStatus.EntrustState_nt_invalid;
                    default:
                        return EntrustStatus.EntrustState_nt_other;
                }
            }
            else
            {
                // Non-SGIT table: '0' is filled, '1' part filled, '2' part cancelled, '3'
                // reported, '4' not touched. Only '5' also reads submitStatus.
                switch (status)
                {
                    case '0':
                        return EntrustStatus.EntrustState_nt_success;
                    case '1':
                        return EntrustStatus.EntrustState_nt_partsuccess;
                    case '2':
                        return EntrustStatus.EntrustState_nt_part_cancel;
                    case '3':
                        return EntrustStatus.EntrustState_nt_reported;
                    case '4':
                        return EntrustStatus.EntrustState_nt_nottouch;
                    case '5':
                        // For status '5', a submit status of '4' means the order is invalid; any
                        // other submit status means it was cancelled. For example, ('5','4') gives
                        // invalid and ('5','0') gives cancelled.
                        if (submitStatus == '4')
                            return EntrustStatus.EntrustState_nt_invalid;
                        else
                            return EntrustStatus.EntrustState_nt_cancel;
                    // Any code outside the table falls back to "other" instead of throwing, so new
                    // counter codes surface as "other".
                    default:
                        return EntrustStatus.EntrustState_nt_other;
                }
            }
        }
        /// <summary>
        /// A CTP counter reports its own exchange codes, so they are first translated into HS
        /// codes. The market-code helper only understands HS codes.
        /// </summary>
        private string GetMarketCode(string exchangeType)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_CTP)
            {
                exchangeType = FutuDictionaryHelper.CTP2HS<string>("ExchangeType", exchangeType);
            }
            return MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);
        }
        /// <summary>
        /// Reverse of GetMarketCode, in the opposite order: first market code to HS exchange type,
        /// then HS to CTP when the counter is CTP.
        /// </summary>
        private string GetErlyExchangeType(string marketCode)
        {
            marketCode = MarketExchangeTypeHelper.MarketCodeToExchangeType(marketCode);
            if (FutuUser.Api.ApiType == ApiType.FUTU_CTP)
            {
                marketCode = FutuDictionaryHelper.HS2CTP<string>("ExchangeType", marketCode);
            }
            return marketCode;
        }
        public OptionUser OptionUser
        {
            get
            {
                return nfeZ0Luqv;
            }
            set
            {
                nfeZ0Luqv = value;
            }
        }
        /// <summary>
        /// 查询期权合约
        /// </summary>
        /// <returns></returns>
        public List<SELLAFEN.OptionCodeItem> QueryOptionCodes()
        {
            // Blocks the calling thread until the option code dictionary has been loaded
            // elsewhere. The loop has no timeout, so if the load never happens the call never
            // returns.
            while (OptionUser.TradeData.AllOptionCodeDic == null)
            {
                Thread.Sleep(50);
            }
            List<SELLAFEN.OptionCodeItem> allOptionCode = new List<SELLAFEN.OptionCodeItem>();
            foreach (OptionQryOptionCodeResponse optionCode in OptionUser.TradeData.AllOptionCodeDic.Values)
            {
                // Keeps only contracts not yet expired. EndDate is compared with today as a
                // yyyyMMdd integer; for example, 20240628 is kept on 20240628 and dropped from the
                // next day on.
                if (optionCode.EndDate >= int.Parse(DateTime.Now.ToString("yyyyMMdd")))
                {
                    SELLAFEN.OptionCodeItem optionItem = new SELLAFEN.OptionCodeItem();
                    // These codes are converted directly, without the CTP translation used in
                    // GetMarketCode.
                    optionItem.ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(optionCode.ExchangeType);
                    optionItem.OptionCode = optionCode.OptionCode;
                    optionItem.ContractCode = optionCode.ContractCode;
                    optionItem.OptionName = optionCode.OptionName;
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
        /// 查询期权资产
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public OptionAssetItem QueryOptionAsset(string account)
        {
            // Each query below uses the same pattern. The async counter call runs on a pool
            // thread, and the caller blocks on an AutoResetEvent until the task signals. The event
            // must be set on every path, or WaitOne never returns.
            OptionAssetItem response = new OptionAssetItem();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The account argument is not passed on; the query uses whatever account
                // OptionUser is logged in with.
                OptionQryAssetResponse optionQryAsset = await OptionUser.OptionQryAsset();
                // A null reply leaves every field of the response at its default value, and the
                // caller gets no error flag.
                if (optionQryAsset != null)
                {
                    response.EntAmount = optionQryAsset.EntAmount;
                    response.PlaQty = optionQryAsset.PlaQty;
                    response.CanBuyOpenQty = optionQryAsset.CanBuyOpenQty;
                    response.CanBuyMaxQty = optionQryAsset.CanBuyMaxQty;
                    response.CanSellOpenQty = optionQryAsset.CanSellOpenQty;
                    response.CanSellMaxQty = optionQryAsset.CanSellMaxQty;
                    response.PayQty = optionQryAsset.PayQty;
                    response.InDealQty = optionQryAsset.InDealQty;
                    response.AvalibleAmt = optionQryAsset.AvalibleAmt;
                    response.BailAmt = optionQryAsset.BailAmt;
                    response.FrozenAmt = optionQryAsset.FrozenAmt;
                    response.FundAmt = optionQryAsset.FundAmt;
                    response.AssetAmt = optionQryAsset.AssetAmt;
                    response.TotalWithdraw = optionQryAsset.TotalWithdraw;
                }
                // Set is the last step so the fields are fully written before the caller reads
                // response.
                are.Set();
            });
            // Waits with no timeout. If the task throws before Set, this thread stays blocked.
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 查询期权持仓
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public List<OptionHoldItem> QueryOptionHolds(string account)
        {

            List<OptionHoldItem> response = new List<OptionHoldItem>();

            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                List<OptionQryHoldsResponse> optionQryHold = await OptionUser.OptionQryHolds();
                // A null reply returns an empty list, so "no holdings" and "query failed" look the
                // same to the caller.
                if (optionQryHold != null)
                {
                    foreach (OptionQryHoldsResponse optionHold in optionQryHold)
                    {
                        OptionHoldItem optionHoldItem = new OptionHoldItem();
                        optionHoldItem.HoldPosi = optionHold.HoldPosi;
                        optionHoldItem.CanUsed = optionHold.CanUsed;
                        optionHoldItem.ExchangeType = GetMarketCode(optionHold.ExchangeType);
                        optionHoldItem.OptionCode = optionHold.OptionCode;
                        // In holdings, '0' marks a call. This differs from the code list, where
                        // 'C' marks a call.
                        optionHoldItem.OptionType = optionHold.OptionType == '0' ? OptionType.OptionType_nt_Call : OptionType.OptionType_nt_Put;
                        optionHoldItem.PlaType = optionHold.PlaType == '1' ? CoveredFlag.nt_Covered : CoveredFlag.nt_NoCovered;
                        optionHoldItem.HoldDirection = GetOptionHoldDirection(optionHold.HoldDirection);
                        optionHoldItem.PlaAmount = optionHold.PlaAmount;
                        optionHoldItem.PlaAvlPrice = optionHold.PlaAvlPrice;
                        optionHoldItem.CostPrice = optionHold.CostPrice;
                        optionHoldItem.CompRatio = optionHold.CompRatio;
                        optionHoldItem.CompBal = optionHold.CompBal;
                        // Only '0' is normal; any other check flag is treated as adjusted.
                        optionHoldItem.CheckFlag = optionHold.CheckFlag == '0' ? CheckFlag.nt_Normal : CheckFlag.nt_Adjust;
                        response.Add(optionHoldItem);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }

        /// <summary>
        /// 取历史委托
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public List<OptionEntrustItem> QueryOptionEntrusts(string account)
        {
            List<OptionEntrustItem> response = new List<OptionEntrustItem>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The account argument is not used; the query covers the logged-in option account.
                List<OptionQryEntrustResponse> optionQueryEntrust = await OptionUser.OptionQueryEntrust();
                if (optionQueryEntrust != null)
                {
                    foreach (OptionQryEntrustResponse optionEntrust in optionQueryEntrust)
                    {
                        OptionEntrustItem optionEntrustItem = new OptionEntrustItem();
                        optionEntrustItem.BatchNo = optionEntrust.BatchNo;
                        // Parsing assumes the counter entrust number is numeric. A non-numeric
                        // value throws inside the task before the event is set.
                        optionEntrustItem.EntrustNo = int.Parse(optionEntrust.EntrustNo);
                        // Uses GetMarketCode here so that CTP exchange codes are translated.
                        // UpdateOptionEntrust converts without that step.
                        optionEntrustItem.ExchangeType = GetMarketCode(optionEntrust.ExchangeType);
                        optionEntrustItem.OptionCode = optionEntrust.OptionCode;
                        optionEntrustItem.ContractCode = optionEntrust.ContractCode;
                        optionEntrustItem.StockCode = optionEntrust.StockCode;
                        optionEntrustItem.EntrustBS = GetEntrustBs(optionEntrust.EntrustBS);
                        optionEntrustItem.EntrustOC = GetFuturesDirection(optionEntrust.EntrustOC);
                        optionEntrustItem.CoveredFlag = GetCoveredFlag(optionEntrust.CoveredFlag);
                        optionEntrustItem.OptionName = optionEntrust.OptionName;
                        optionEntrustItem.EntrustAmount = optionEntrust.EntrustAmount;
                        optionEntrustItem.EntrustPrice = optionEntrust.EntrustPrice;
                        optionEntrustItem.BusinessAmount = optionEntrust.BusinessAmount;
                        optionEntrustItem.BusinessPrice = optionEntrust.BusinessPrice;
                        optionEntrustItem.BusinessBalance = optionEntrust.BusinessBalance;
                        optionEntrustItem.WithdrawAmount = optionEntrust.WithdrawAmount;
                        optionEntrustItem.EntrustStatus = GetEntrustState(optionEntrust.EntrustStatus);
                        optionEntrustItem.CancelInfo = optionEntrust.CancelInfo;
                        optionEntrustItem.EntrustTime = optionEntrust.EntrustTime;
                        response.Add(optionEntrustItem);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 期权普通委托
        /// </summary>
        /// <param name="entrust"></param>
        /// <returns></returns>
        public StockOptionEntrustResponse StockOptionEntrust(StockOptionEntrustRequest entrust)
        {
            StockOptionEntrustResponse response = new StockOptionEntrustResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType);
                // Open/close is passed as '0' for opening and '1' for everything else, not through
                // GetConvertDirection. Covered is passed as '1' or a space.
                Bribebex.TradeApi.OptionEntrustResponse rep = await OptionUser.OptionEntrust(exchangeType, entrust.OptionCode, ConverErlyEntrustBs(entrust.EntrustBS), entrust.EntrustOC == FuturesDirection.FuturesDirection_nt_opening ? '0' : '1', GetCoveredFlag(entrust.CoveredFlag), entrust.EntrustAmount, entrust.EntrustPrice);
                // The option result code is a char compared with '0'. The stock calls further down
                // compare an integer with 0.
                if (rep.ResultCode == '0')
                {
                    response.AccountID = entrust.AccountID;
                    // Only a successful reply is parsed into an entrust number; failures report 0
                    // together with the counter message.
                    response.EntrustNo = int.Parse(rep.EntrustNo);
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = entrust.AccountID;
                    response.EntrustNo = 0;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();

            return response;
        }
        /// <summary>
        /// 撤销普通期权委托
        /// </summary>
        /// <param name="withdraw"></param>
        /// <returns></returns>
        public StockOptionWithDrawResponse StockOptionWithdrawEntrust(StockOptionWithdrawRequest withdraw)
        {
            StockOptionWithDrawResponse response = new StockOptionWithDrawResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The exchange type goes through GetErlyExchangeType, so a CTP counter gets its
                // own code. Option entrusts and locks convert without that step.
                WithdrawEntrustResponse rep = await OptionUser.OptionWithdrawEntrust(GetErlyExchangeType(withdraw.ExchangeType), withdraw.EntrustNo);
                if (rep.ResultCode == '0')
                {
                    response.AccountID = withdraw.AccountID;
                    // The returned number comes from the entrust echoed in the reply, not from the
                    // request.
                    response.EntrustNo = int.Parse(rep.Entrust.EntrustNo);
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = withdraw.AccountID;
                    response.EntrustNo = 0;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();

            return response;
        }

        /// <summary>
        /// 备兑锁定
        /// </summary>
        /// <param name="cover"></param>
        /// <returns></returns>
        public StockCoveredLockResponse StockCoveredLock(StockCoveredLockRequest cover)
        {
            StockCoveredLockResponse response = new StockCoveredLockResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(cover.ExchangeType);
                // The literal '1' selects the lock operation of the cover call. This method never
                // unlocks.
                Bribebex.TradeApi.OptionCoverOperationResponse rep = await OptionUser.OptionCoverOperation(exchangeType, cover.ContractCode, '1', cover.Amount);
                if (rep.ResultCode == '0')
                {
                    response.AccountID = cover.AccountID;
                    response.OrderSN = rep.OrderSN;
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = cover.AccountID;
                    response.OrderSN = null;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();

            return response;
        }

        /// <summary>
        /// 备兑额度计算
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public StockCoveredAvalibleAmountQueryResponse StockCoveredAvalibleAmountQuery(StockCoveredAvalibleAmountQueryRequest query)
        {
            StockCoveredAvalibleAmountQueryResponse response = new StockCoveredAvalibleAmountQueryResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The count type is coded as '0' for Normal and '1' for every other value.
                Bribebex.TradeApi.OptionCoverCountResponse rep = await OptionUser.OptionCountCovered(MarketExchangeTypeHelper.MarketCodeToExchangeType(query.ExchangeType), query.ContractCode, query.CountType == StockCoveredAvalibleCountType.Normal ? '0' : '1', query.CanUseAmount);
                if (rep.ResultCode == '0')
                {
                    response.AccountID = query.AccountID;
                    // CANUSEAMOUNT is copied only on success; a failure reports 0, so callers must
                    // check HasError before treating 0 as "none available".
                    response.CanUseAmount = rep.CANUSEAMOUNT;
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = query.AccountID;
                    response.CanUseAmount = 0;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 期权行权可用量查询
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public OptionEnableAmountResponse OptionEnableAmountQuery(OptionEnableAmountRequest query)
        {
            OptionEnableAmountResponse response = new OptionEnableAmountResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Passes the caller's CanUseAmount through to the exercise count query and reads
                // the counter's figure back from the reply.
                OptionExercaiseCountResponse rep = await OptionUser.OptionCountExercise(MarketExchangeTypeHelper.MarketCodeToExchangeType(query.ExchangeType), query.OptionCode, query.CanUseAmount);
                if (rep.ResultCode == '0')
                {
                    response.AccountID = query.AccountID;
                    response.CanUseAmount = rep.CANUSEAMOUNT;
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = query.AccountID;
                    response.CanUseAmount = 0;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }

        /// <summary>
        /// 查询期权行权/指派
        /// </summary>
        /// <returns></returns>
        public List<OptionExeassignResponse> QueryOptionExeassigns(string account)
        {
            List<OptionExeassignResponse> list = new List<OptionExeassignResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The account argument is not forwarded; the query runs on the current option
                // login.
                List<OptionQryExeassignResponse> rep = await OptionUser.OptionQryExeassign();
                if (rep != null)
                {
                    foreach (var assign in rep)
                    {
                        OptionExeassignResponse obj = new OptionExeassignResponse();
                        // Exchange codes are converted without the CTP step.
                        obj.ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(assign.ExchangeType);
                        obj.OptionCode = assign.OptionCode;
                        obj.ContractCode = assign.ContractCode;
                        obj.StockCode = assign.StockCode;
                        obj.EntrustBS = GetEntrustBs(assign.EntrustBS);
                        obj.EntrustAmount = assign.EntrustAmount;
                        obj.EntrustPrice = assign.EntrustPrice;
                        obj.EntrustDate = assign.EntrustDate;
                        obj.EntrustTime = assign.EntrustTime;
                        obj.EntrustStatus = GetEntrustState(assign.EntrustStatus);
                        obj.Message = assign.Message;
                        list.Add(obj);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 根据委托编号查询委托
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        public StockOptionEntrustResponse QueryOptioneEntrustByEntrustNo(int entrustNo)
        {
            StockOptionEntrustResponse response = new StockOptionEntrustResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // An empty string is passed as the second argument of the by-number lookup.
                OptionQryEntrustResponse optionQueryEntrust = await OptionUser.OptionQueryEntrustByEntrnustNo(entrustNo, string.Empty);
                if (optionQueryEntrust != null)
                {
                    // An entrust without a number is reported as EntrustNo 0 with no error, the
                    // same as when nothing is found.
                    if (string.IsNullOrEmpty(optionQueryEntrust.EntrustNo))
                    {
                        response.AccountID = OptionUser.FundAccount;
                        response.EntrustNo = 0;
                        response.HasError = false;
                        response.ErrorInfo = null;
                        // This early return must set the event itself, because the Set at the end
                        // of the task is skipped.
                        are.Set();
                        return;
                    }
                    response.AccountID = OptionUser.FundAccount;
                    response.EntrustNo = int.Parse(optionQueryEntrust.EntrustNo);
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = OptionUser.FundAccount;
                    response.EntrustNo = 0;
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 期权委托回报
        /// </summary>
        public event OptionEntrustReturnEventHandler OptionEntrustReturn
        {
            // Forwards subscriptions to the backing delegate that UpdateOptionEntrust raises.
            add
            {
                IEKE4TnhF += value;
            }
            remove
            {
                IEKE4TnhF -= value;
            }
        }
        /// <summary>
        /// 更新期权委托
        /// </summary>
        /// <param name="entrust"></param>
        public void UpdateOptionEntrust(OptionQryEntrustResponse entrust)
        {
            // Pushed updates arriving before login, or empty ones, are dropped silently.
            if (OptionUser == null || entrust == null)
            {
                return;
            }
            OptionEntrustItem item = new OptionEntrustItem();
            item.BatchNo = entrust.BatchNo;
            // The entrust number must be numeric, or the parse throws before any handler runs.
            item.EntrustNo = int.Parse(entrust.EntrustNo);
            item.ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(entrust.ExchangeType);
            item.OptionCode = entrust.OptionCode;
            item.ContractCode = entrust.ContractCode;
            item.StockCode = entrust.StockCode;
            item.EntrustBS = LHdfZgyPB(entrust.EntrustBS);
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
            // AccountID always comes from the logged-in fund account, not from the pushed entrust.
            item.AccountID = OptionUser.FundAccount;
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            OptionEntrustReturnEventHandler handler = IEKE4TnhF;
            if (handler != null)
            {
                handler(item);
            }
        }
        public SecuUser SecuUser
        {
            get
            {
                return bMWPIg6qU;
            }
            set
            {
                bMWPIg6qU = value;
            }
        }
        /// <summary>
        /// 股票ETF申赎合约查询
        /// </summary>
        /// <returns></returns>
        public List<ETFCodeQueryResponse> QueryETFCode()
        {
            List<ETFCodeQueryResponse> list = new List<ETFCodeQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Lists the ETF subscription and redemption contracts. A null reply gives an empty
                // list.
                List<Bribebex.TradeApi.AssertManageCodeQryResponse> etfCodes = await SecuUser.AssertManageCodes();
                if (etfCodes != null)
                {
                    foreach (Bribebex.TradeApi.AssertManageCodeQryResponse code in etfCodes)
                    {
                        list.Add(new ETFCodeQueryResponse()
                        {
                            ExchangeType = code.ExchangeType.ToString(),
                            StockCode = code.StockCode,
                            ContractCode = code.ContractCode,
                            ContractName = code.ContractName,
                            AmountPerHand = code.AmountPerHand,
                            Balance = code.Balance,
                            ClearBalance = code.ClearBalance,
                            MaximumRatio = code.MaximumRatio,
                            IsRGFlag = code.IsRGFlag ? '1' : '0'
                        });
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;

        }
        /// <summary>
        /// 股票ETF申赎合约详细信息
        /// </summary>
        /// <param name="etf"></param>
        /// <returns></returns>
        public List<ETFDetailInfoResponse> QueryEtfDetail(ETFDetailInfoRequest etf)
        {
            List<ETFDetailInfoResponse> list = new List<ETFDetailInfoResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The exchange type from the request is passed on unconverted and copied back
                // unconverted into each row.
                Bribebex.TradeApi.AssertManageCodeQryMxResponse etfCodes = await SecuUser.AssertManageCodeMx(etf.ExchangeType, etf.ContractCode, etf.AccountID);
                // One row is produced per component stock. Fund-level values such as net value,
                // limits and batch number are repeated on every row.
                if (etfCodes != null && etfCodes.Detail.Count > 0)
                {
                    foreach (Bribebex.TradeApi.ETFCodeDetail code in etfCodes.Detail)
                    {
                        list.Add(new ETFDetailInfoResponse()
                        {
                            BatchNo = etfCodes.BatchNo,
                            ExchangeType = etf.ExchangeType,
                            ContractCode = etf.ContractCode,
                            StockCode = etf.StockCode,
                            DetailStockCode = code.DetailStockCode,
                            DetailContractFlag = code.DetailContractFlag,
                            DetailStockCapital = code.DetailStockCapital,
                            DetailDayFlag = code.DetailDayFlag,
                            DetailReplaceFlag = code.DetailReplaceFlag,
                            DetailReplaceBan = code.DetailReplaceBan,
                            DetailReplaceRatio = code.DetailReplaceRatio,
                            DetailStockOther = code.DetailStockOther,
                            MaxRedeemLimit = etfCodes.MaxRedeemLimit,
                            MaxSubscribeLimit = etfCodes.MaxSubscribeLimit,
                            NetValue = etfCodes.NetValue,
                        });
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 查询股票当日委托
        /// </summary>
        /// <returns></returns>
        public List<StockEntrustQueryResponse> QueryStockEntrust(string account)
        {
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The account argument is not forwarded. The reply is iterated without a null
                // check, so a null reply throws inside the task and the event is never set.
                List<StockEntrustResponse> entrusts = await SecuUser.QueryStockEntrust();
                foreach (var entrust in entrusts)
                {
                    StockEntrustQueryResponse obj = new StockEntrustQueryResponse();
                    obj.EntrustNo = entrust.EntrustNo;
                    obj.BatchNo = entrust.BatchNo;
                    obj.EntrustPrice = entrust.EntrustPrice;
                    obj.BusinessBalance = entrust.BusinessBalance;
                    obj.StockHolder = entrust.StockHolder;
                    obj.EntrustTime = entrust.EntrustTime;
                    obj.ExchangeType = GetMarketCode(entrust.ExchangeType);
                    obj.StockCode = entrust.StockCode;
                    obj.StockName = entrust.StockName;
                    obj.EntrustBS = entrust.EntrustBS == Bribebex.TradeApi.EntrustBs.Buy ? EntrustBS.EntrustBS_nt_Buy : EntrustBS.EntrustBS_nt_Sell;
                    obj.EntrustAmount = entrust.EntrustAmount;
                    obj.BusinessAmount = entrust.BusinessAmount;
                    obj.WithdrawAmount = entrust.WithdrawAmount;
                    obj.BusinessPrice = entrust.BusinessPrice;
                    obj.CancelInfo = entrust.CancelInfo;
                    obj.EntrustProp = entrust.EntrustProp;
                    obj.FutuError = entrust.Message;
                    // The counter enums are turned into their text, and only the first char is
                    // kept as the code for HandleFutuEntrustStatus. This relies on each status
                    // name or number starting with the distinguishing char.
                    obj.EntrustStatus = HandleFutuEntrustStatus(entrust.EntrustStatus.ToString()[0], entrust.SubmitStatus.ToString()[0]);
                    list.Add(obj);
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 查询历史委托
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public List<StockHistEntrustQueryResponse> QueryHistStockEntrust(int start,int end, string account)
        {
            List<StockHistEntrustQueryResponse> list = new List<StockHistEntrustQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The start and end arguments are dates passed straight through; the last two
                // arguments are fixed literals.
                List<Bribebex.TradeApi.HisEntrustResponse> entrusts = await SecuUser.QueryHisEntrust(start,end,"300059","3");
                foreach (var entrust in entrusts)
                {
                    StockHistEntrustQueryResponse obj = new StockHistEntrustQueryResponse();
                    obj.EntrustNo = entrust.EntrustNo;
                    obj.EntrustBs = entrust.EntrustBS == Bribebex.TradeApi.EntrustBs.Buy ? EntrustBS.EntrustBS_nt_Buy : EntrustBS.EntrustBS_nt_Sell;
                    obj.ExchangeType = GetMarketCode(entrust.ExchangeType);
                    obj.StockCode = entrust.StockCode;
                    obj.EntrustPrice = entrust.EntrustPrice;
                    obj.BusinessBalance = entrust.BusinessBalance;
                    obj.BusinessPrice = entrust.BusinessPrice;
                    obj.EntrustAmount = entrust.EntrustAmount;
                    obj.StockHolder = entrust.StockHolder;
                    obj.EntrustTime = entrust.EntrustTime;
                    // Every history status other than Part_Cancel is reported as Success.
                    obj.HisEntrustStatus = entrust.HisEntrustStatus == Bribebex.TradeApi.HistEntrustStatus.Part_Cancel ? HistEntrustStatus.Part_Cancel : HistEntrustStatus.Success;
                    obj.BatchNo = entrust.BatchNo;
                    obj.FutuError = entrust.CancelInfo;
                    list.Add(obj);
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 组合查询股票当日委托（根据批量号/委托合同编号查询）
        /// </summary>
        /// <param name="batchNo"></param>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        public List<StockEntrustQueryResponse> QueryStockEntrustByBatchNo(int? batchNo = null, string entrustNo = null)
        {
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Either filter may be left out. An empty entrust number becomes null; a non-empty
                // one must parse as an int.
                List<StockEntrustResponse> entrusts = await SecuUser.QueryTodayEntrustByBatch(batchNo, string.IsNullOrEmpty(entrustNo) ? null : (int?)int.Parse(entrustNo));
                foreach (var entrust in entrusts)
                {
                    StockEntrustQueryResponse obj = new StockEntrustQueryResponse();
                    obj.EntrustNo = entrust.EntrustNo;
                    obj.BatchNo = entrust.BatchNo;
                    obj.EntrustPrice = entrust.EntrustPrice;
                    obj.BusinessBalance = entrust.BusinessBalance;
                    obj.StockHolder = entrust.StockHolder;
                    obj.EntrustTime = entrust.EntrustTime;
                    obj.ExchangeType = GetMarketCode(entrust.ExchangeType);
                    obj.StockCode = entrust.StockCode;
                    obj.StockName = entrust.StockName;
                    obj.EntrustBS = entrust.EntrustBS == Bribebex.TradeApi.EntrustBs.Buy ? EntrustBS.EntrustBS_nt_Buy : EntrustBS.EntrustBS_nt_Sell;
                    obj.EntrustAmount = entrust.EntrustAmount;
                    obj.BusinessAmount = entrust.BusinessAmount;
                    obj.WithdrawAmount = entrust.WithdrawAmount;
                    obj.BusinessPrice = entrust.BusinessPrice;
                    obj.CancelInfo = entrust.CancelInfo;
                    obj.EntrustProp = entrust.EntrustProp;
                    obj.FutuError = entrust.Message;
                    // Same first-char status mapping as QueryStockEntrust.
                    obj.EntrustStatus = HandleFutuEntrustStatus(entrust.EntrustStatus.ToString()[0], entrust.SubmitStatus.ToString()[0]);
                    list.Add(obj);
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }

        /// <summary>
        /// 股票持仓查询
        /// </summary>
        /// <returns></returns>
        public List<StockHoldInfoQueryResponse> QueryStockHold(string account)
        {
            List<StockHoldInfoQueryResponse> list = new List<StockHoldInfoQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Holdings come from the logged-in securities account, regardless of the account
                // argument.
                StockHoldInfoResponse hold = await SecuUser.StockSearchPositions();
                if (hold != null)
                {
                    foreach (StockHoldResponse stock in hold.StockHolds)
                    {
                        // Every stock type other than GP is reported as ETF.
                        list.Add(new StockHoldInfoQueryResponse() { Balance = stock.MarketValue, CostPrice = stock.CostPrice, CanUsableAmount = stock.CanUsedNum, ExchangeType = GetMarketCode(stock.ExchangeType), IncomeBalance = stock.IncomeBalance, LastPrice = stock.LastPrice, ProfitCost = stock.ProfitCost, PurchaseFare = stock.PurchaseFare, StockCode = stock.StockCode, StockHolder = stock.StockAccount, StockName = stock.StockName, StockRemainQty = stock.StockRemainQty, StockType = stock.StockType == Bribebex.TradeApi.StockType.GP ? StockType.GP : StockType.ETF });
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 股票委托
        /// </summary>
        /// <param name="entrust"></param>
        /// <returns></returns>
        public StockEntrustResponse StockEntrust(StockEntrustRequest entrust)
        {
            StockEntrustResponse response = new StockEntrustResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType);
                string account = string.Empty;
                // The shareholder account is picked as the first one whose exchange type matches
                // the order. Without a match the order is refused before anything is sent to the
                // counter.
                if (SecuUser.TradeData.StockAccountInfos != null)
                {
                    StockAccountQryResponse stockAccount = SecuUser.TradeData.StockAccountInfos.FirstOrDefault(ac => ac.ExchangeType == exchangeType);
                    if (stockAccount != null)
                    {
                        account = stockAccount.StockAccount;
                    }
                }
                if (string.IsNullOrEmpty(account))
                {
                    response.HasError = true;
                    response.ErrorInfo = string.Format("未找到交易所{0}的股东账户", exchangeType);
                    // The task returns early here, so the event has to be set first.
                    are.Set();
                    return;
                }
                Bribebex.TradeApi.EntrustResponse rep = await SecuUser.StockEntrust(exchangeType,
                    account, entrust.StockCode,
                    entrust.EntrustBS == EntrustBS.EntrustBS_nt_Buy ? Bribebex.TradeApi.EntrustBs.Buy : Bribebex.TradeApi.EntrustBs.Sell,
                    entrust.EntrustAmount, entrust.EntrustPrice, entrust.EntrustProp);
                if (rep != null)
                {
                    // Stock replies carry an integer result code in which 0 means success.
                    if (rep.ResultCode == 0)
                    {
                        response.AccountID = account;
                        response.EntrustNo = rep.EntrustNo;
                        response.HasError = false;
                        response.ErrorInfo = null;
                    }
                    else
                    {
                        response.AccountID = account;
                        response.EntrustNo = 0;
                        response.HasError = true;
                        response.ErrorInfo = rep.ResultInfo;
                    }
                }
                else
                {
                    // A null reply is reported as an error with no entrust number.
                    response.AccountID = account;
                    response.EntrustNo = 0;
                    response.ErrorInfo = "期货返回为空";
                    response.HasError = true;
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 批量股票委托
        /// </summary>
        /// <param name="entrusts"></param>
        /// <param name="batchNo"></param>
        /// <returns></returns>
        public ComStockEntrustResponse ComStockBatchEntrust(List<StockEntrustRequest> entrusts, int batchNo)
        {
            ComStockEntrustResponse response = new ComStockEntrustResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            List<Bribebex.TradeApi.EntrustRequest> requests = new List<Bribebex.TradeApi.EntrustRequest>();

            // Shareholder accounts are resolved for every request before anything is sent. One
            // unknown exchange rejects the whole batch and nothing is submitted.
            foreach (var entrust in entrusts)
            {
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType);
                string account = string.Empty;
                if (SecuUser.TradeData.StockAccountInfos != null)
                {
                    StockAccountQryResponse stockAccount = SecuUser.TradeData.StockAccountInfos.FirstOrDefault(ac => ac.ExchangeType == exchangeType);
                    if (stockAccount != null)
                    {
                        account = stockAccount.StockAccount;
                    }
                }
                if (string.IsNullOrEmpty(account))
                {
                    response.HasError = true;
                    response.ErrorInfo = string.Format("未找到交易所{0}的股东账户", exchangeType);
                    // Returns before the event is used, so the caller is never blocked on this
                    // path.
                    return response;
                }

                #region 批量委托柜台请求
                requests.Add(new Bribebex.TradeApi.EntrustRequest(SecuUser)
                {
                    BatchNo = batchNo,
                    ExchangeType = exchangeType,
                    StockAccount = account,
                    StockCode = entrust.StockCode,
                    EntrustBs = entrust.EntrustBS == EntrustBS.EntrustBS_nt_Buy ? Bribebex.TradeApi.EntrustBs.Buy : Bribebex.TradeApi.EntrustBs.Sell,
                    EntrustAmount = entrust.EntrustAmount,
                    EntrustPrice = entrust.EntrustPrice,
                    EntrustProp = string.IsNullOrEmpty(entrust.EntrustProp) ? "0" : entrust.EntrustProp,
                    PtEntrustSrc = 1
                });
                #endregion
            }
            Task.Run(async () =>
            {
                // The batch call's result is not inspected, so the response reports success
                // whenever the shareholder accounts resolved.
                await SecuUser.StockBatchEntrust(requests);
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 股票撤单
        /// </summary>
        /// <param name="withdraw"></param>
        /// <returns></returns>
        public StockWithdrawResponse StockWithdrawEntrust(StockWithdrawEntrustRequest withdraw)
        {
            StockWithdrawResponse response = new StockWithdrawResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Uses GetErlyExchangeType so that CTP counters receive their own exchange code.
                Bribebex.TradeApi.WithdrawEntrustResponse rep = await SecuUser.StockWithdrawEntrust(GetErlyExchangeType(withdraw.ExchangeType), withdraw.EntrustNo);
                if (rep != null)
                {
                    // BatchNo is echoed from the request in every branch; the entrust number is
                    // taken from the reply only on success.
                    if (rep.ResultCode == 0)
                    {
                        response.AccountID = withdraw.AccountID;
                        response.BatchNo = withdraw.BatchNo;
                        response.EntrustNo = rep.Entrust.EntrustNo;
                        response.HasError = false;
                        response.ErrorInfo = null;
                    }
                    else
                    {
                        response.AccountID = withdraw.AccountID;
                        response.BatchNo = withdraw.BatchNo;
                        response.EntrustNo = 0;
                        response.HasError = true;
                        response.ErrorInfo = rep.ResultInfo;
                    }
                }
                else
                {
                    response.AccountID = withdraw.AccountID;
                    response.BatchNo = withdraw.BatchNo;
                    response.EntrustNo = 0;
                    response.HasError = true;
                    response.ErrorInfo = "期货返回为空";
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 批量股票撤单
        /// </summary>
        /// <param name="withdraws"></param>
        /// <returns></returns>
        public ComStockWithdrawResponse ComStockWithdrawEntrust(List<StockWithdrawEntrustRequest> withdraws)
        {
            ComStockWithdrawResponse response = new ComStockWithdrawResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // A batch cancel with a null argument is issued first. After that each entrust is
                // withdrawn one by one, in list order, and each is awaited before the next.
                await SecuUser.StockBatchCancel(null);
                foreach (var withdraw in withdraws)
                {
                    await SecuUser.StockWithdrawEntrust(GetErlyExchangeType(withdraw.ExchangeType), withdraw.EntrustNo);
                }
                // Individual withdraw results are not checked, so the combined response always
                // reports success once all calls return.
                response.HasError = false;
                response.ErrorInfo = null;
                are.Set();
            });
            are.WaitOne();

            return response;
        }
    }
}
