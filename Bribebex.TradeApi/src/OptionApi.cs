/*
 * Adapts option trading to a T2 data handler: the handler supplies subscribers and the unpackers
 * that decode pushed entrust and deal returns into response objects. The caller sets the stock
 * account list, client name and node id through properties, and the class only stores them. Each
 * decode gets an unpacker, fills the result when the unpacker is not empty, and then releases it.
 * Logout and Challenge throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Net;

using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;

using Bribebex.Core;
using System.Threading.Tasks;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权交易API
    /// </summary>
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Every subscriber request and every decode goes through this handler; it is set only by
        /// the constructors.
        /// </summary>
        IT2DataHandler dataHandler;
        /// <summary>
        /// 客户证券账户信息
        /// </summary>
        List<StockAccountQryResponse> stockAccountList;

        /// <summary>
        /// 客户名称
        /// </summary>
        string clientDisplayName;
        /// <summary>
        /// 系统证券资金账户主键
        /// </summary>
        int sysNodeNumber;

        /// <summary>
        /// Uses the shared handler from UcfContext.T2.
        /// </summary>
        public OptionApi()
        {
            dataHandler = UcfContext.T2;
        }

        /// <summary>
        /// Lets the caller supply the handler instead of the shared one.
        /// </summary>
        public OptionApi(IT2DataHandler t2)
        {
            dataHandler = t2;
        }

        #region ITradeApi 成员

        public ApiType ApiType { get { return ApiType.Option; } }

        /// <summary>
        /// Set from outside, usually from the stock-account query. Orders and cancels take the account
        /// of their exchange from it.
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos
        {
            get
            {
                return stockAccountList;
            }

            set
            {
                stockAccountList = value;
            }
        }

        public string ClientName
        {
            get
            {
                return clientDisplayName;
            }

            set
            {
                clientDisplayName = value;
            }
        }

        /// <summary>
        /// Only stored here; no shown member reads it.
        /// </summary>
        public int SysNodeId
        {
            get
            {
                return sysNodeNumber;
            }

            set
            {
                sysNodeNumber = value;
            }
        }
        /// <summary>
        /// Passes the same fixed numeric arguments on every call and keeps nothing, so each call
        /// goes back to the handler.
        /// </summary>
        public MC2Subscriber GetSubscriber(string name)
        {
            return dataHandler.GetSubscriber(name, 30000, 256, 512);
        }


        #endregion

        #region IOptionApi 成员

        /// <summary>
        /// The method is not async, so the exception is thrown at the call itself rather than
        /// through the returned task.
        /// </summary>
        public Task<Reply<LogoutResponse>> Logout(LogoutRequest request)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 发委托回报
        /// </summary>
        public OptionQryEntrustResponse OnEntrustReturn(byte[] data)
        {
            // Stays null when the unpacker is empty, so callers must expect null.
            OptionQryEntrustResponse result = null;
            IT2UnPacker unpacker = dataHandler.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                // CoveredFlag, EntrustType and the three Business fields are read with explicit
                // defaults ('0' or 0); the other fields use the overloads without a default.
                result = new OptionQryEntrustResponse
                {
                    BatchNo = unpacker.GetInt(KnownNames.BatchNo),
                    EntrustNo = unpacker.GetStr(KnownNames.EntrustNo),
                    ExchangeType = unpacker.GetStr(KnownNames.ExchangeType),
                    FundAccount = unpacker.GetStr(KnownNames.FundAccount),
                    OptionCode = unpacker.GetStr(KnownNames.OptionCode),
                    EntrustBS = unpacker.GetChar(KnownNames.EntrustBs),
                    EntrustOC = unpacker.GetChar(KnownNames.EntrustoC),
                    CoveredFlag = unpacker.GetChar(KnownNames.CoveredFlag, '0'),
                    EntrustAmount = unpacker.GetInt(KnownNames.EntrustAmount),
                    EntrustPrice = unpacker.GetDouble(KnownNames.EntrustPrice),
                    EntrustStatus = unpacker.GetChar(KnownNames.EntrustStatus),
                    EntrustType = unpacker.GetChar(KnownNames.EntrustType, '0'),
                    BusinessAmount = unpacker.GetInt(KnownNames.BusinessAmount, 0),
                    BusinessBalance = unpacker.GetDouble(KnownNames.BusinessBalance, 0),
                    BusinessPrice = unpacker.GetDouble(KnownNames.BusinessPrice, 0),
                };
                // Rewritten through FormatKey from the raw number and the exchange type, so both
                // fields must be read before this line.
                result.EntrustNo = FormatKey(result.EntrustNo, result.ExchangeType);
                // A negative column index means the packet has no ReportTime column, and
                // ReportTime keeps its initial value.
                if (unpacker.FindColIndex(KnownNames.ReportTime) >= 0)
                {
                    result.ReportTime = unpacker.GetInt(KnownNames.ReportTime, 0);
                }
                // A time that is missing or zero falls back to the local clock. For example,
                // 09:05:07 formats as "090507" and parses to 90507, which drops the leading zero.
                if (result.ReportTime == 0)
                {
                    result.ReportTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                }
                // Read only when the column exists; otherwise EntrustProp is not assigned here.
                if (unpacker.FindColIndex(KnownNames.EntrustProp) >= 0)
                {
                    result.EntrustProp = unpacker.GetStr(KnownNames.EntrustProp, "");
                }
            }
            // Runs on both the empty and the filled path, so the unpacker goes back to the handler
            // before the result is returned.
            dataHandler.ReleaseT2UnPacker(unpacker);
            return result;
        }

        /// <summary>
        /// 发成交回报
        /// </summary>
        public OptionQryDealResponse OnDealReturn(byte[] data)
        {
            OptionQryDealResponse result = null;
            IT2UnPacker unpacker = dataHandler.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                // Unlike the entrust return, only InitDate has a default, and EntrustProp is read
                // without checking that its column exists.
                result = new OptionQryDealResponse
                {
                    InitDate = unpacker.GetInt(KnownNames.InitDate, 0),
                    FundAccount = unpacker.GetStr(KnownNames.FundAccount),
                    RealType = unpacker.GetChar(KnownNames.RealType),
                    RealStatus = unpacker.GetChar(KnownNames.RealStatus),
                    ExchangeType = unpacker.GetStr(KnownNames.ExchangeType),
                    OptionCode = unpacker.GetStr(KnownNames.OptionCode),
                    EntrustBS = unpacker.GetChar(KnownNames.EntrustBs),
                    EntrustOC = unpacker.GetChar(KnownNames.EntrustoC),
                    CoveredFlag = unpacker.GetChar(KnownNames.CoveredFlag),
                    EntrustStatus = unpacker.GetChar(KnownNames.EntrustStatus),
                    ReportNo = unpacker.GetInt(KnownNames.ReportNo),
                    BatchNo = unpacker.GetInt(KnownNames.BatchNo),
                    EntrustNo = unpacker.GetStr(KnownNames.EntrustNo),
                    BusinessId = unpacker.GetStr(KnownNames.BusinessId),
                    BusinessAmount = unpacker.GetInt(KnownNames.BusinessAmount),
                    BusinessPrice = unpacker.GetDouble(KnownNames.BusinessPrice),
                    EntrustAmount = unpacker.GetInt(KnownNames.EntrustAmount),
                    EntrustPrice = unpacker.GetDouble(KnownNames.EntrustPrice),
                    EntrustProp = unpacker.GetStr(KnownNames.EntrustProp),
                    BusinessTime = unpacker.GetInt(KnownNames.BusinessTime)
                };
                // Same key rewrite as the entrust return, after ExchangeType has been read.
                result.EntrustNo = FormatKey(result.EntrustNo, result.ExchangeType);
                if (unpacker.FindColIndex(KnownNames.ReportTime) >= 0)
                {
                    result.ReportTime = unpacker.GetInt(KnownNames.ReportTime, 0);
                }
                // The same clock fallback applies: a missing or zero ReportTime becomes the
                // current HHmmss as an integer.
                if (result.ReportTime == 0)
                {
                    result.ReportTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                }
            }
            // Released on every path, as in OnEntrustReturn.
            dataHandler.ReleaseT2UnPacker(unpacker);
            return result;
        }

        /// <summary>
        /// Like Logout, this throws synchronously and no task is ever returned.
        /// </summary>
        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
