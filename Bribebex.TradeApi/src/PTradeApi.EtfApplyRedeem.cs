/*
 * Sends three broker calls through UfxFunction on SysNodeId: a paged query of per-account quota
 * rows, an ETF creation order and an ETF redemption order. Each call builds its request in a
 * PackerHandler, which declares typed field codes and then adds one value per field in the same
 * order. An UnPackerHandler reads the reply rows, and an ExceptionHandler writes failures onto the
 * Reply that the method returns. The query runs in a loop, sending the position string from the
 * last row of one page with the next request. Creation also passes a locally built order record to
 * UfxCallback.HandleEntrustReply.
 */
using System;
using System.Collections.Concurrent;
using TORREBEX.Communication;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Bribebex.Debug;
using Bribebex.Core;
using TORREBEX.Log;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Collects every row of a paged query into reply.Result by calling function 362715 once
        /// per page. Paging stops on an error, on a page flag other than '1', on an empty page, or
        /// on an empty or "!" position string.
        /// </summary>
        public async Task<Reply<ExtcbpAssetQuoteQryResponse>> QueryExtcbpAssetQuote(ExtcbpAssetQuoteQryRequest request)
        {
            var reply = new Reply<ExtcbpAssetQuoteQryResponse>();
            // Once a relogin is required, this returns the error reply before any call is made, so
            // Result stays empty.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // count holds the number of rows from the latest page. It starts at QueryRequestNum,
            // so a request number of 0 or less skips the loop and returns an empty reply.
            var count = request.QueryRequestNum;
            var positionStr = string.Empty;
            char pageFlag = '1';
            // Example: with QueryRequestNum 50, a first page of 50 rows whose last row has flag
            // '1' and position "A100" leads to a second call that sends "A100". A page of 0 rows
            // ends the loop because count stays 0.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // count is reset before each call, so the loop test only sees the rows of the page
                // just read.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362715,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        // The field codes declared here pair by position with the AddValue calls
                        // below, 14 of each. For example, 3536 pairs with positionStr, so adding,
                        // removing or reordering a field needs the same change to the values.
                        packer.AddField("5508", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("5540", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("1690", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("3628", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("142", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("3536", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("6116", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("8686", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("8712", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("8418", T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField("8440", T2PackerFieldType.STR, 16000000, 4);
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The first page sends an empty position. Later pages send the PositionStr
                        // of the previous page's last row.
                        packer.AddValue(positionStr);
                        // The same page size is sent on every page. It is not reduced by the rows
                        // already received.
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
                            // Every row overwrites pageFlag, so only the last row's flag controls
                            // whether another page is fetched. A row without field 17582 reads as
                            // '1', which lets paging continue.
                            pageFlag = unpacker.GetChar("17582", '1');
                            var data = new ExtcbpAssetQuoteQryResponse
                            {
                                InitDate = unpacker.GetInt("1356"),
                                FundAccount = unpacker.GetStr("1032"),
                                StockAccount = unpacker.GetStr("4210"),
                                StockCode = unpacker.GetStr("1712"),
                                ExchangeType = unpacker.GetStr("1002"),
                                TotalQuota = unpacker.GetDouble("12732"),
                                UsedQuota = unpacker.GetDouble("29892"),
                                DayUsedQuota = unpacker.GetDouble("29916"),
                                DateClear = unpacker.GetInt("29948"),
                                CheckTotalQuota = unpacker.GetDouble("29972"),
                                SurplusQuota = unpacker.GetDouble("30010"),
                                PositionStr = unpacker.GetStr("3536"),
                            };
                            // The last row's position becomes the starting point of the next
                            // request and is also checked by the break test below.
                            positionStr = data.PositionStr;
                            reply.Result.Add(data);
                            unpacker.Next();
                            // Counts the rows of this page for the loop test.
                            count++;
                        }
                    },
                    ExceptionHandler = ex => { reply.SetError(ex.Message); DetectReloginRequired(ex.Message); }
                }.Call();
                // An empty position or "!" is treated as the end of data and stops paging, even if
                // the page flag is still '1'.
                if (string.IsNullOrEmpty(positionStr) || positionStr == "!")
                {
                    break;
                }
            }
            // Rows from pages read before an error stay in Result alongside the error.
            return reply;
        }

        /// <summary>
        /// Submits an ETF creation order through function 362202 and fills reply.Response with the
        /// order number and init date. It then passes a matching order record to UfxCallback. No
        /// relogin check is made here, and exceptions only set the reply's error.
        /// </summary>
        public async Task<Reply<EntrustResponse>> ETFApply(ETFApplyRequest request)
        {
            var reply = new Reply<EntrustResponse>();
            // The stock account is chosen from the request's exchange type. It fills the value
            // slot paired with field 4210.
            var stockAccount = GetStockAccount(request.ExchangeType);
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362202,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // There are 24 field declarations and 24 AddValue calls, matched by position.
                    // For example, 1690 INT pairs with BranchNo and 488 DOUBLE pairs with
                    // EntrustPrice, so both lists must change together.
                    packer.AddField("1690", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("5508", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("456", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("488", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("394", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("1328", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("25404", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("8936", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("30040", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("30068", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("25468", T2PackerFieldType.STR, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.ETFCodeType);
                    packer.AddValue(request.ChannelType);
                    packer.AddValue(request.RiskSignNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // If the exception handler has already set an error, nothing is read and no
                    // record is passed to UfxCallback.
                    if (!reply.HasError)
                    {
                        var entrustResponse = reply.Response;
                        // The raw number is read first and then replaced by its FormatMessage form
                        // for the exchange type. The reply and the UfxCallback record both carry
                        // the formatted number.
                        entrustResponse.EntrustNo = ExtractEntrustNo(unpacker);
                        entrustResponse.InitDate = unpacker.GetInt("1356");
                        entrustResponse.EntrustNo = FormatMessage(entrustResponse.EntrustNo, request.ExchangeType);
                        // Builds the record from the request rather than from reply rows. Status
                        // and type are '0', and the full EntrustAmount is also given as
                        // EntrustingAmount. EntrustTime comes from the local clock: at
                        // 09:31:05.123 the string "093105123" parses to 93105123, since the
                        // leading zero is dropped.
                        UfxCallback.HandleEntrustReply(new EntrustQryResponse
                        {
                            FunctionNo = 362202,
                            EntrustNo = entrustResponse.EntrustNo,
                            InitDate = entrustResponse.InitDate,
                            ExchangeType = request.ExchangeType,
                            StockCode = request.StockCode,
                            FundAccount = request.FundAccount,
                            EntrustBS = request.EntrustBs,
                            EntrustAmount = request.EntrustAmount,
                            EntrustingAmount = request.EntrustAmount,
                            EntrustPrice = request.EntrustPrice,
                            EntrustStatus = '0',
                            EntrustType = '0',
                            EntrustTime = int.Parse(DateTime.Now.ToString("HHmmssfff")),
                            EntrustProp = request.EntrustProp,
                            QuoteNo = request.QuoteNo
                        }, false);
                    }
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();
            // The reply holds either the order number and date or the error message set by the
            // exception handler.
            return reply;
        }

        /// <summary>
        /// Submits an ETF redemption order with the same field layout as creation minus the field
        /// carrying RegisteSureFlag. The reply carries the order's number, formatted as creation's
        /// (062's DataApi.ETFRedeem reads it back); listeners are not notified.
        /// </summary>
        public async Task<Reply<EntrustResponse>> ETFRedeem(ETFRedeemRequest request)
        {
            var reply = new Reply<EntrustResponse>();
            var stockAccount = GetStockAccount(request.ExchangeType);
            // Uses function 362204 and reuses creation's request layout, except for the field that
            // creation pairs with RegisteSureFlag.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362204,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // There are 23 field declarations and 23 AddValue calls, matched by position.
                    // 25404 is absent, so PtEntrustSrc pairs directly with 8936.
                    packer.AddField("1690", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("5508", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("456", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("488", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("394", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("1328", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("8936", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("30040", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("30068", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("25468", T2PackerFieldType.STR, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.ETFCodeType);
                    packer.AddValue(request.ChannelType);
                    packer.AddValue(request.RiskSignNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // This handler does not check reply.HasError first. The number is formatted by
                    // exchange type in the same way as creation's.
                    reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), request.ExchangeType);
                    // The init date is read from field 1356, the same field creation reads.
                    reply.Response.InitDate = unpacker.GetInt("1356");
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();
            // If a call fails, EntrustNo and InitDate are left as they were, and the error message
            // carries the failure.
            return reply;
        }

    }
}
