/*
 * Part of the partial PTradeApi class: four asynchronous UFX calls, each sent through a new
 * UfxFunction bound to SysNodeId. Each method creates a Reply and builds the request in
 * PackerHandler by declaring fields and then adding values in the same order. It reads response
 * rows in UnPackerHandler, and ExceptionHandler stores an exception's message on the reply before
 * the method awaits Call. QueryHKDeal and PreSecuPrtfEntrustQry page through results, feeding each
 * row's position string into the next call and checking each row's LocateDir flag. HeartBeat and
 * AmAssetQry make a single call with only a token and asset property.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using TORREBEX.Log;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;

using Newtonsoft.Json;

using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 普通交易接口。
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Fetches deal rows page by page and collects them in one reply. The loop repeats while
        /// the last row's LocateDir flag is '1', the page held at least max(1, QueryRequestNum)
        /// rows, and no error is recorded. Example: with QueryRequestNum 50, a page of 50 rows
        /// flagged '1' triggers another call, while a page of 30 rows ends the loop.
        /// </summary>
        public async Task<Reply<DealQryResponse>> QueryHKDeal(DealQryRequest request)
        {
            var reply = new Reply<DealQryResponse>();
            // count is seeded to the same threshold the loop tests, so the first pass always runs.
            // Math.Max turns a zero or negative QueryRequestNum into a threshold of 1, so paging
            // then continues after any non-empty page flagged '1'.
            int count = Math.Max(1, request.QueryRequestNum);
            // positionStr starts from request.PositionStr and takes the PositionStr of each row as
            // it is read, so each pass resumes after the last row received.
            string positionStr = request.PositionStr;
            // Starts at '1' so the loop is entered. Every row overwrites it, so only the last row
            // of a page decides whether to continue.
            char pageFlag = '1';
            // An empty page leaves pageFlag unchanged but sets count to 0, which ends the loop.
            while (pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum) && !reply.HasError)
            {
                // Reset before each call so the loop test sees only the rows of the page just
                // read, not a running total.
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362854,
                    PackerHandler = packer =>
                    {
                        // Every AddValue below must match these AddField declarations one for one
                        // and in the same order, so a field added or moved here needs its value at
                        // the same position.
                        HeaderPacker(packer);
                        packer.AddField(UFXField.EntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UFXField.Station, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UFXField.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UFXField.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UFXField.SecuAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.ReqDate, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.SerialNo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.EntrustNo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.PositionStr, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("direction", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("query_mode", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                        // RequestPacker is called after the field declarations and before the
                        // values, in the same place as in PreSecuPrtfEntrustQry.
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.SecuAccount);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.ReqDate);
                        packer.AddValue(request.SerialNo);
                        packer.AddValue(request.EntrustNo);
                        // Sends the running positionStr rather than request.PositionStr, so each
                        // call after the first resumes after the last row already read.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.Direction);
                        packer.AddValue(request.QueryMode);
                        // The raw QueryRequestNum is sent, not the clamped threshold used by the
                        // loop. With a value of 0 the server receives 0, while the loop still uses
                        // 1.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.Token);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Falls back to '1' when the row has no LocateDir value, so paging
                            // then depends only on whether the page was full.
                            pageFlag = unpacker.GetChar(UFXField.LocateDir, '1');
                            var info = new DealQryResponse()
                            {
                                SerialNo = unpacker.GetInt(UFXField.SerialNo, 0), //委托单编号
                                Date = unpacker.GetInt(UFXField.MatchDate, 0), //成交日期
                                ExchangeType = unpacker.GetStr(UFXField.CurrType), //交易市场
                                FundAccount = unpacker.GetStr(UFXField.FundAccount), //资金账户
                                StockAccount = unpacker.GetStr(UFXField.SecuAccount, ""), //证券账户
                                StockCode = unpacker.GetStr(UFXField.SecuCode), //证券代码
                                EntrustBS = unpacker.GetChar(UFXField.BsFlag), //委托买入卖出
                                BusinessPrice = unpacker.GetDouble(UFXField.MatchPrice), //成交价格
                                BusinessAmount = unpacker.GetInt(UFXField.Qty), //成交数量
                                BusinessTime = unpacker.GetInt(UFXField.MatchTime), //成交时间
                                RealType = unpacker.GetChar(UFXField.RealFlag, '0'), //冲正标记
                                RealStatus = unpacker.GetChar(UFXField.VerifyFlag, '0'), //冲正状态
                                BusinessTimes = unpacker.GetInt(UFXField.MatchSerialNo, 0), //成交序号
                                EntrustNo = unpacker.GetStr(UFXField.EntrustNo), //委托单号
                                BusinessBalance = unpacker.GetDouble(UFXField.MatchBalance, 0d), //成交金额
                                StockName = unpacker.GetStr(UFXField.SecuName, ""), //证券名称
                                ReportNo = unpacker.GetInt(UFXField.ReportingNo, 0), //申报号
                                EntrustProp = unpacker.GetStr(UFXField.EntrustProp), //委托属性
                                BusinessNo = unpacker.GetInt(UFXField.MatchNo, 0), //成交编号
                                OrderId = unpacker.GetStr(UFXField.OrderId, ""), //OrderId
                                OrigOrderId = unpacker.GetStr(UFXField.OrgOrderId, ""), //原始OrderId
                                BusinessId = unpacker.GetStr(UFXField.MatchId), //成交单编号
                                PositionStr = unpacker.GetStr(UFXField.PositionStr, ""), //定位串
                                EntrustType = unpacker.GetChar(UFXField.EntrustType, '0') //委托类型
                            };
                            // The cursor is advanced before the filter below, so rows that are
                            // dropped still move the next call past them.
                            positionStr = info.PositionStr;
                            // EntrustNo is rewritten by FormatMessage using the row's ExchangeType
                            // before the row is stored.
                            info.EntrustNo = FormatMessage(info.EntrustNo, info.ExchangeType);
                            // Rows whose RealType or RealStatus is '2' are left out of the result.
                            // They are still counted at the end of the loop body, so dropping them
                            // does not make a full page look short and stop paging early.
                            if (info.RealType != '2' && info.RealStatus != '2')
                            {
                                // When the server reports a zero balance, it is derived from
                                // quantity and price. For example, 300 shares at 12.5 gives
                                // 3750.0. A row with zero price or amount stays at 0.
                                if (info.BusinessBalance == 0d)
                                {
                                    info.BusinessBalance = info.BusinessAmount * info.BusinessPrice;
                                }
                                reply.Result.Add(info);
                            }
                            // Moves to the next row. Without it IsEOF never becomes true and this
                            // inner loop does not end.
                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
            }
            // Holds every row gathered before any failure. If a later page throws, HasError is
            // set, the loop stops, and the earlier pages remain in Result.
            return reply;
        }

        /// <summary>
        /// Pages differently from QueryHKDeal. It always starts from an empty position string and
        /// ignores any position in the request. It continues after any non-empty page rather than
        /// only a full one, and it also stops when the last row's position string is empty.
        /// </summary>
        public async Task<Reply<PreSecuprtEntrustQryResponse>> PreSecuPrtfEntrustQry(PreSecuprtEntrustQryRequest request)
        {
            var reply = new Reply<PreSecuprtEntrustQryResponse>();
            // Seeded from QueryRequestNum without clamping. A value of 0 or below skips the loop
            // entirely and returns an empty reply with no call made.
            int count = request.QueryRequestNum;
            string positionStr = "";
            char pageFlag = '1';
            // count >= 1 lets any page with at least one row continue, as long as its last row is
            // flagged '1' and carries a position string.
            while (pageFlag == '1' && count >= 1 && !reply.HasError)
            {
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362889,
                    PackerHandler = packer =>
                    {
                        // As in QueryHKDeal, the values added below must follow these field
                        // declarations in the same order.
                        HeaderPacker(packer);
                        packer.AddField(UFXField.EntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UFXField.Station, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UFXField.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UFXField.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.PassWord, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.Token, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.PositionStr, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.QueryRequestNum, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UFXField.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.ClientIP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UFXField.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // Empty on the first call. Afterwards it holds the last row's position
                        // string from the previous page.
                        packer.AddValue(positionStr);
                        // The same QueryRequestNum is sent on every call and is also the initial
                        // value of count.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Falls back to '1' when LocateDir is missing, so the empty-position
                            // check after the call becomes the main stop condition.
                            pageFlag = unpacker.GetChar(UFXField.LocateDir, '1');
                            var info = new PreSecuprtEntrustQryResponse()
                            {
                                ApplyDate = unpacker.GetInt(UFXField.LocalDate, 0),
                                EntrustNo = unpacker.GetStr(UFXField.EntrustNo, ""),
                                InitDate = unpacker.GetInt(UFXField.InitDate, 0),
                                CurrTime = unpacker.GetInt(UFXField.TimeDimension, 0),
                                ExchangeType = unpacker.GetStr(UFXField.CurrType, ""),
                                StockCode = unpacker.GetStr(UFXField.SecuCode, ""),//证券代码
                                StockName = unpacker.GetStr(UFXField.SecuName, ""),//证券名称
                                EntrustBS = unpacker.GetChar(UFXField.BsFlag, '0'),//委托方向
                                EntrustType = unpacker.GetChar(UFXField.EntrustType, '0'),
                                EntrustPrice = unpacker.GetDouble(UFXField.EntrustPrice, 0d),
                                EntrustAmount = unpacker.GetInt(UFXField.EntrustAmount, 0),
                                OrderId = unpacker.GetStr(UFXField.OrderId, ""), //OrderId
                                OrderDate = unpacker.GetInt(UFXField.AssetQuotaAmtDate, 0),
                                CbpconferID = unpacker.GetStr(UFXField.CbpconferID, ""),
                                PropSeatNo = unpacker.GetStr(UFXField.PropSeatNo, ""),
                                StockAccount = unpacker.GetStr(UFXField.SecuAccount, ""),
                                ReductionType = unpacker.GetChar(UFXField.ReductionType, '0'),
                                ApplyStatus = unpacker.GetChar(UFXField.TablSeatNo, '0'),
                                DealStatus = unpacker.GetChar(UFXField.ContractIdKind, '0'),
                                ContractId = unpacker.GetStr(UFXField.ContractSeq, ""),
                                RelationName = unpacker.GetStr(UFXField.RelationName, ""),
                                RelationTel = unpacker.GetStr(UFXField.RelationTel, ""),
                                EntrustProp = unpacker.GetStr(UFXField.EntrustProp, ""),
                                CancelInfo = unpacker.GetStr(UFXField.CancelInfo, ""),
                                PositionStr = unpacker.GetStr(UFXField.PositionStr, ""), //定位串
                                EntrustStatus = unpacker.GetChar(UFXField.EntrustStatus, '0')
                            };
                            // Unlike QueryHKDeal, no rows are filtered. Every row is formatted,
                            // sets the cursor, and is added to the result.
                            info.EntrustNo = FormatMessage(info.EntrustNo, info.ExchangeType);
                            positionStr = info.PositionStr;
                            reply.Result.Add(info);
                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
                // Also ends paging when the first page came back empty, since positionStr then
                // still holds its initial empty value. When a later page is empty, positionStr
                // keeps the previous row's value, and count of 0 ends the loop instead.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }

        ///<summary>获取心跳连接</summary>
        ///<param name="request">心跳请求类</param>
        public async Task<Reply<HeartBeatResponse>> HeartBeat(HeartBeatRequest request)
        {
            // Sends only the user token and asset property, without calling HeaderPacker or
            // RequestPacker. Result stays empty, so callers can only tell success from failure by
            // HasError.
            var reply = new Reply<HeartBeatResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362869,
                PackerHandler = packer =>
                {
                    packer.AddField(UFXField.Token, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(UFXField.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                },
                UnPackerHandler = unpacker => { },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            return reply;
        }

        /// <summary>
        /// 账户资产信息查询
        /// </summary>
        public async Task<Reply<AmAssetQryResponse>> AmAssetQry(AmAssetQryRequest request)
        {
            // A single call with no paging. The request carries only the token and asset property,
            // as in HeartBeat.
            var reply = new Reply<AmAssetQryResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362892,
                PackerHandler = packer =>
                {
                    packer.AddField(UFXField.Token, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(UFXField.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads the current row once, with no IsEOF check and no Next, so each
                    // invocation of this handler adds exactly one response. Any field missing from
                    // the row becomes 0. StockBail and EnableBail are both read from MktVal, so
                    // they always hold the same value.
                    reply.Result.Add(new AmAssetQryResponse()
                    {
                        TotalAssetBalance = unpacker.GetDouble(UFXField.TotalAssetBalance, 0d), //总资产金额
                        FundBalance = unpacker.GetDouble(UFXField.Balance, 0d), //资金余额
                        FetchBalance = unpacker.GetDouble(UFXField.UsableAmt, 0d), //资金可用余额
                        InvestBalance = unpacker.GetDouble(UFXField.FinancingAmt, 0d), //资金投资金额，理财账户已用资金
                        StockBalance = unpacker.GetDouble(UFXField.SecuWorth, 0d), //证券市值
                        StockBail = unpacker.GetDouble(UFXField.MktVal, 0d), //证券保证金
                        EnableBail = unpacker.GetDouble(UFXField.MktVal, 0d), //可用保证金
                        CreditBuyBalance = unpacker.GetDouble(UFXField.CreditBuyBalance, 0d), //融资负债金额
                        CreditFetchBalance = unpacker.GetDouble(UFXField.EnableAmount, 0d), //授信额度
                        CreditLimitBalance = unpacker.GetDouble(UFXField.MarginLimitBalance, 0d), //信用限额
                        BuyCost = unpacker.GetDouble(UFXField.BuyCost, 0d), //买入费用
                        SellCost = unpacker.GetDouble(UFXField.SellCost, 0d), //卖出费用
                        MarginExposure = unpacker.GetDouble(UFXField.MarginExposure, 0d), //保证金敞口资金余额
                        BondBuyValue = unpacker.GetDouble(UFXField.BondBuyValue, 0d), //债券买入冻结资金市值
                    });
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            // On failure the reply carries the exception message from SetError. Result may then be
            // empty if the handler never ran.
            return reply;
        }
    }   
}
