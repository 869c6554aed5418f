/*
 * Sends ETF subscription queries, ETF withdrawals, AH fund withdrawals and ETF combination merges
 * to the UFX back end on SysNodeId, each as a UfxFunction call. Each method builds a Reply, then
 * supplies a PackerHandler and an UnPackerHandler. The PackerHandler runs HeaderPacker, declares
 * its own fields, calls RequestPacker, then appends values in the same order as the declared
 * fields. The UnPackerHandler copies returned rows or the entrust number into the reply.
 * Exceptions from a call reach ExceptionHandler, which stores the message on the reply, so callers
 * check the reply instead of catching. The three order methods first shorten EntrustNo with
 * GetFirstSegment and look up the shareholder account from ExchangeType, while the query pages by
 * sending each batch's last position string with the next call.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Pages through subscription records, asking for QueryRequestNum rows per call and adding
        /// every row to reply.Result. Example: with QueryRequestNum 50, a first call returning 50
        /// rows whose last PositionStr is "p50" leads to a second call that sends "p50"; if that
        /// call returns no rows, count stays 0 and the loop ends. If QueryRequestNum is 0 or
        /// negative, no call is made and an empty reply is returned.
        /// </summary>
        public async Task<Reply<ETFSubcribeQryResponse>> SecuETFSubcribeQryAsync(ETFSubcribeQryRequest request)
        {
            var reply = new Reply<ETFSubcribeQryResponse>();
            // count only seeds the loop test here; inside the loop it becomes the number of rows
            // the latest call returned.
            int count = request.QueryRequestNum;
            // Empty on the first call, so the first page starts from the beginning.
            string positionStr = "";
            while (!reply.HasError && count >= 1)
            {
                // Reset before each call so a call that returns no rows leaves count at 0 and
                // stops the loop.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(UfxField.OPENTRUSTWAY, T2PackerFieldType.Char);
                        packer.AddField(UfxField.OPSTATION, T2PackerFieldType.String);
                        packer.AddField(UfxField.BRANCHNO, T2PackerFieldType.Int);
                        packer.AddField(UfxField.CLIENTID, T2PackerFieldType.String);
                        packer.AddField(UfxField.USERACCOUNTCODE, T2PackerFieldType.String);
                        packer.AddField(UfxField.PASSWORD, T2PackerFieldType.String);
                        packer.AddField(UfxField.USERTOKEN, T2PackerFieldType.String);
                        packer.AddField(UfxField.ASSETPROP, T2PackerFieldType.Char);
                        packer.AddField(UfxField.POSITIONSTR, T2PackerFieldType.String);
                        packer.AddField(UfxField.TREQUESTNUM, T2PackerFieldType.Int);
                        packer.AddField(UfxField.TINFIELD, T2PackerFieldType.String);
                        packer.AddField(UfxField.TERMINALNAME, T2PackerFieldType.String);
                        packer.AddField(UfxField.TERMINALIP, T2PackerFieldType.String);
                        packer.AddField(UfxField.TERMINALMAC, T2PackerFieldType.String);
                        // The values below must follow the AddField list above position by
                        // position, so adding or moving a field means moving its value too.
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // Paging cursor: empty on the first call, then the PositionStr of the last
                        // row of the previous page.
                        packer.AddValue(positionStr);
                        // The same page size is requested on every call.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each row becomes one response object; rows are appended across all
                        // pages, so reply.Result holds the whole result set when the loop ends.
                        while (!unpacker.IsEOF)
                        {
                            // StockName falls back to an empty string when the field is absent;
                            // the other reads use the unpacker's own defaults.
                            var o = new ETFSubcribeQryResponse()
                            {
                                FundAccount = unpacker.GetStr(UfxField.USERACCOUNTCODE),
                                BranchNo= unpacker.GetInt(UfxField.BRANCHNO),
                                ExchangeType = unpacker.GetStr(UfxField.EXCHANGETYPE),
                                StockAccount = unpacker.GetStr(UfxField.SHAREHOLDERCODE),
                                StockCode = unpacker.GetStr(UfxField.STOCKCODE),
                                StockName = unpacker.GetStr(UfxField.STOCKNAME, ""),
                                ComponentCode = unpacker.GetStr(UfxField.COMPONENTSTOCKCODE),
                                ComponentName = unpacker.GetStr(UfxField.COMPONENTSTOCKCODENAME),
                                EntrustAmount =unpacker.GetInt(UfxField.TENTRUSTAMOUNT),
                                EntrustDate =unpacker.GetInt(UfxField.TENTRUSTDATE),
                                EntrustStatus = unpacker.GetChar(UfxField.TENTRUSTSTATUS),
                                EntrustWay = unpacker.GetChar(UfxField.TENTRUSTWAY),
                                PositionStr = unpacker.GetStr(UfxField.POSITIONSTR)
                            };
                            // Overwritten for every row, so after the page is read it holds the
                            // last row's position for the next request.
                            positionStr = o.PositionStr;
                            reply.Result.Add(o);

                            unpacker.Next();
                            count++;
                        }
                        
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error makes reply.HasError true, which ends the while loop
                        // after this call.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // A blank cursor after a call means there is no next page, even if that call
                // returned rows.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }

        /// <summary>
        /// Withdraws an ETF order using function 362228 and returns the entrust number reported by
        /// the back end.
        /// </summary>
        public async Task<Reply<SecuETFWithdrawResponse>> SecuETFWithdraw(SecuETFWithdrawRequest request)
        {
            var reply = new Reply<SecuETFWithdrawResponse>();
            // This writes back into the caller's request, so the shortened number is both sent and
            // later used as the fallback entrust number.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);
            // Sent in the SHAREHOLDERCODE slot; it depends only on the exchange type, not on any
            // account field of the request.
            string stockAccount = GetStockAccount(request.ExchangeType);

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362228,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(UfxField.OPENTRUSTWAY, T2PackerFieldType.Char);
                    packer.AddField(UfxField.OPSTATION, T2PackerFieldType.String);
                    packer.AddField(UfxField.BRANCHNO, T2PackerFieldType.Int);
                    packer.AddField(UfxField.CLIENTID, T2PackerFieldType.String);
                    packer.AddField(UfxField.SHAREHOLDERCODE, T2PackerFieldType.String);
                    packer.AddField(UfxField.USERACCOUNTCODE, T2PackerFieldType.String);
                    packer.AddField(UfxField.PASSWORD, T2PackerFieldType.String);
                    packer.AddField(UfxField.USERTOKEN, T2PackerFieldType.String);
                    packer.AddField(UfxField.ASSETPROP, T2PackerFieldType.Char);
                    packer.AddField(UfxField.TENTRUSTNO, T2PackerFieldType.String);
                    packer.AddField(UfxField.EXCHANGETYPE, T2PackerFieldType.String);
                    packer.AddField(UfxField.STOCKCODE, T2PackerFieldType.String);
                    packer.AddField(UfxField.TINFIELD, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALNAME, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALIP, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALMAC, T2PackerFieldType.String);
                    packer.AddField(UfxField.ENTRANCENO, T2PackerFieldType.Int);
                    // Values start here and match the 17 declared fields in order, ending with
                    // ENTRANCENO.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    // PtEntrustSrc fills the ENTRANCENO field declared last.
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // reply.Response is filled in place; nothing replaces the object.
                    var response = reply.Response;
                    //委托响应
                    response.EntrustNo = ExtractEntrustNo(unpacker);
                    // When ExtractEntrustNo yields null or empty, the entrust number is read
                    // directly from the TENTRUSTNO field.
                    if (string.IsNullOrEmpty(response.EntrustNo))
                    {
                        // If that field is also absent, the shortened number the request sent is
                        // echoed back, so a successful reply carries an entrust number here even
                        // when ExtractEntrustNo finds none.
                        response.EntrustNo = unpacker.GetStr(UfxField.TENTRUSTNO, request.EntrustNo);
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The error is recorded on the reply; the method still returns normally.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
        /// <summary>
        /// Withdraws an AH fund order through function 362208 and returns the entrust number from
        /// ExtractEntrustNo, with no fallback read.
        /// </summary>
        public async Task<Reply<AHFundWithdrawResponse>> AHFundWithdraw(AHFundWithdrawRequest request)
        {
            var reply = new Reply<AHFundWithdrawResponse>();
            // Same shortening as in SecuETFWithdraw, also written back into the caller's request.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);
            string stockAccount = GetStockAccount(request.ExchangeType);

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362208,
                PackerHandler = packer =>
                {
                    // Field order differs from SecuETFWithdraw: USERTOKEN and ASSETPROP come
                    // before USERACCOUNTCODE, EXCHANGETYPE precedes PASSWORD, TENTRUSTPROP
                    // replaces STOCKCODE, and the values below follow this order.
                    HeaderPacker(packer);
                    packer.AddField(UfxField.OPENTRUSTWAY, T2PackerFieldType.Char);
                    packer.AddField(UfxField.OPSTATION, T2PackerFieldType.String);
                    packer.AddField(UfxField.BRANCHNO, T2PackerFieldType.Int);
                    packer.AddField(UfxField.CLIENTID, T2PackerFieldType.String);
                    packer.AddField(UfxField.SHAREHOLDERCODE, T2PackerFieldType.String);
                    packer.AddField(UfxField.USERTOKEN, T2PackerFieldType.String);
                    packer.AddField(UfxField.ASSETPROP, T2PackerFieldType.Char);
                    packer.AddField(UfxField.USERACCOUNTCODE, T2PackerFieldType.String);
                    packer.AddField(UfxField.EXCHANGETYPE, T2PackerFieldType.String);
                    packer.AddField(UfxField.PASSWORD, T2PackerFieldType.String);
                    packer.AddField(UfxField.TENTRUSTNO, T2PackerFieldType.String);
                    packer.AddField(UfxField.TENTRUSTPROP, T2PackerFieldType.String);
                    packer.AddField(UfxField.TINFIELD, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALNAME, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALIP, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALMAC, T2PackerFieldType.String);
                    packer.AddField(UfxField.ENTRANCENO, T2PackerFieldType.Int);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    // stockAccount fills the SHAREHOLDERCODE slot declared fifth.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.EntrustNo);
                    // EntrustProp fills the TENTRUSTPROP field.
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    //委托响应
                    reply.Response.EntrustNo = ExtractEntrustNo(unpacker);
                },
                ExceptionHandler = ex =>
                {
                    // Failures leave reply.Response untouched and put the message on the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
        /// <summary>
        /// Submits an ETF combination merge with the same field layout and value order as
        /// AHFundWithdraw, but under function number 362228, the number SecuETFWithdraw uses.
        /// </summary>
        public async Task<Reply<EntrustResponse>> SecuETFCombinationMergeAsync(AHFundMergeRequest request)
        {
            var reply = new Reply<EntrustResponse>();
            // Shortens the caller's EntrustNo in place before it is packed into TENTRUSTNO.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);
            string stockAccount = GetStockAccount(request.ExchangeType);

            // Only FunctionNo separates this call from the one AHFundWithdraw builds; the packed
            // fields and values are the same.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362228,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(UfxField.OPENTRUSTWAY, T2PackerFieldType.Char);
                    packer.AddField(UfxField.OPSTATION, T2PackerFieldType.String);
                    packer.AddField(UfxField.BRANCHNO, T2PackerFieldType.Int);
                    packer.AddField(UfxField.CLIENTID, T2PackerFieldType.String);
                    packer.AddField(UfxField.SHAREHOLDERCODE, T2PackerFieldType.String);
                    packer.AddField(UfxField.USERTOKEN, T2PackerFieldType.String);
                    packer.AddField(UfxField.ASSETPROP, T2PackerFieldType.Char);
                    packer.AddField(UfxField.USERACCOUNTCODE, T2PackerFieldType.String);
                    packer.AddField(UfxField.EXCHANGETYPE, T2PackerFieldType.String);
                    packer.AddField(UfxField.PASSWORD, T2PackerFieldType.String);
                    packer.AddField(UfxField.TENTRUSTNO, T2PackerFieldType.String);
                    packer.AddField(UfxField.TENTRUSTPROP, T2PackerFieldType.String);
                    packer.AddField(UfxField.TINFIELD, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALNAME, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALIP, T2PackerFieldType.String);
                    packer.AddField(UfxField.TERMINALMAC, T2PackerFieldType.String);
                    packer.AddField(UfxField.ENTRANCENO, T2PackerFieldType.Int);
                    // Values follow the field list above one for one, with stockAccount as
                    // SHAREHOLDERCODE and PtEntrustSrc as ENTRANCENO.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Unlike SecuETFWithdraw there is no fallback read, so the response holds
                    // whatever ExtractEntrustNo returns.
                    var response = reply.Response;
                    //委托响应
                    response.EntrustNo = ExtractEntrustNo(unpacker);
                },
                ExceptionHandler = ex =>
                {
                    // The exception message becomes the reply's error instead of propagating to
                    // the caller.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned after the call finishes, whether it succeeded or set an error.
            return reply;
        }

    }
}
