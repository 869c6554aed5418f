/*
 * Three asynchronous trading calls on the partial PTradeApi class each build a UfxFunction for
 * SysNodeId with a function number, then await Call. Each call uses three closures over a reply
 * created by the method. The packer handler declares field ids with their types and then appends
 * the values. The unpacker handler copies returned columns into the reply. The exception handler
 * turns a failure into an error on the reply, so callers check the returned Reply instead of
 * catching exceptions. Only the new-share query first checks ReloginRequired before calling, and
 * only its exception handler passes the message to DetectReloginRequired.
 */
using System;
using TORREBEX.Communication;
using Newtonsoft.Json.Linq;
using Bribebex.Core;
using System.Threading.Tasks;
using TORREBEX.Log;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        ///     查询债券质押回购可融资数量
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BondImpawnQryResponse>> QueryBondImpawn(BondImpawnQryRequest request)
        {
            // The loop repeats while the unpacker handler keeps reporting '1' in pageFlag; it
            // starts at '1' so the first pass always runs when count allows it.
            char pageFlag = '1';
            var reply = new Reply<BondImpawnQryResponse>();
            // Seeding count from QueryRequestNum means a value of 0 or below skips the loop
            // entirely, and the empty reply is returned without any call.
            int count = request.QueryRequestNum;
            string positionStr = "";
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Reset before each call so only rows handled in this pass decide whether another
                // pass runs. For example, if the handler runs once with a non-empty position and
                // flag "1", count becomes 1 and the loop repeats.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362811,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        // These fourteen field declarations pair by position with the fourteen
                        // AddValue calls after RequestPacker, so adding or reordering a field
                        // needs the matching value moved too.
                        packer.AddField("1690", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("5508", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("5540", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("3628", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("142", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("34676", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("6116", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("8686", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("8712", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("8440", T2PackerFieldType.STRING, 16000000, 4);
                        RequestPacker(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.EnStbtransStatus);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each time the handler runs it overwrites the single Response, so after
                        // several rows or passes only the last row's values remain.
                        reply.Response.ExchangeType = unpacker.GetStr("1002", "");
                        reply.Response.StockCode = unpacker.GetStr("1712", "");
                        reply.Response.StockName = unpacker.GetStr("1736", "");
                        reply.Response.HighAmount = unpacker.GetInt("9216", 0);
                        reply.Response.PossibleImpawnAmount = unpacker.GetInt("8440", 0);
                        positionStr = unpacker.GetStr("34676", "");
                        // An empty position column stops this row from setting pageFlag or
                        // counting, and the check after Call then ends the loop.
                        if (string.IsNullOrEmpty(positionStr))
                            return;
                        // Any value other than "1", including a missing column read as "0", clears
                        // pageFlag and stops further passes.
                        pageFlag = unpacker.GetStr("8686", "0") == "1" ? '1' : '0';
                        count++;
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error also ends the loop through the HasError condition.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // Checked outside the handler as well, because an empty position must break the
                // loop even when pageFlag and count would allow another pass.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            return reply;
        }

        /// <summary>
        ///     取新三板新股信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ThirdBoardNewShareInfoResponse>> QueryThirdBoardNewShareInfo(ThirdBoardNewShareInfoRequest request)
        {
            var reply = new Reply<ThirdBoardNewShareInfoResponse>();
            // A session already marked as needing relogin returns at once with the error from
            // ReplyWithError, and no call is made.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362921,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // The declared fields and their order match the bond query above; the values
                    // below must stay in the same positional order.
                    packer.AddField("1690", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("5508", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("34676", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("6116", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker(packer, request);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.EnStbtransStatus);
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads every returned row until EOF, adding one response per row to
                    // reply.Result, so an empty result set gives an empty list without an error.
                    while (!unpacker.IsEOF)
                    {
                        // IssuePrice is read from "13388" only when that column exists; otherwise
                        // it starts at 0.
                        var response = new ThirdBoardNewShareInfoResponse
                        {
                            ExchangeType = unpacker.GetStr("1002", ""),
                            StockCode = unpacker.GetStr("1712", ""),
                            StockName = unpacker.GetStr("1736", ""),
                            HighAmount = unpacker.GetInt("9216", 0),
                            IssuePrice = unpacker.FindColIndex("13388") != -1 ? unpacker.GetDouble("13388", 0) : 0
                        };
                        // A zero price falls back to column "24506". For example, a result without
                        // "13388" gives 0, and a "24506" value of 1.5 then becomes the IssuePrice.
                        // If both are zero, the price stays 0.
                        response.IssuePrice = DoubleHelper.DoubleEquals(response.IssuePrice, 0) ? unpacker.GetDouble("24506", 0) : response.IssuePrice;
                        reply.Result.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                    // The message is also passed to DetectReloginRequired, which the other two
                    // methods here do not do.
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        ///     普通下单
        /// </summary>
        /// <param name="request">下单请求</param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> ThirdBoardEntrust(EntrustRequest request)
        {
            var reply = new Reply<EntrustResponse>();

            // An explicit StockAccount on the request wins; a null or empty one is replaced by the
            // account GetStockAccount returns for the request's exchange type.
            string stockAccount = request.StockAccount;
            if (string.IsNullOrEmpty(request.StockAccount))
            {
                stockAccount = GetStockAccount(request.ExchangeType);
            }
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362213,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Twenty fields are declared here, and the twenty values after RequestPacker
                    // fill them by position. For example, the final stockAccount value lands in
                    // the last declared field "4210".
                    packer.AddField("5508", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("1328", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("394", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("488", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("456", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8936", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.STRING, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(stockAccount);
                },
                UnPackerHandler = unpacker =>
                {
                    string riskReplyJson;
                    // The risk check runs before any entrust data is read; a failed check puts the
                    // JSON text it returned into the reply error and skips the rest of the
                    // handler.
                    var result = UfxCallback.CheckRiskReply(unpacker, 362213, out riskReplyJson);
                    if (!result)
                    {
                        reply.SetError(riskReplyJson);
                        return;
                    }

                    var response = reply.Response;
                    var needAnwser = true;
                    // The entrust number is extracted first and then rewritten by FormatMessage
                    // with the exchange type, so the stored number is the formatted one.
                    response.EntrustNo = ExtractEntrustNo(unpacker);
                    response.InitDate = unpacker.GetInt("1356", 0);
                    response.EntrustNo = FormatMessage(response.EntrustNo, request.ExchangeType);
                    // When column "584" is absent, the default is the current local time as an
                    // HHmmss integer. For example, 09:35:07 gives "093507", which parses to 93507.
                    response.EntrustTime = unpacker.GetInt("584", int.Parse(DateTime.Now.ToString("HHmmss")));
                    // A synthetic order record is built from the request and the reply, not read
                    // from a query. It has status '0' and type '0', and the entrusting amount
                    // equals the full entrust amount. It is then handed to HandleEntrustReply with
                    // needAnwser set to true.
                    UfxCallback.HandleEntrustReply(new EntrustQryResponse()
                    {
                        EntrustNo = response.EntrustNo,
                        InitDate = response.InitDate,
                        ExchangeType = request.ExchangeType,
                        StockCode = request.StockCode,
                        FundAccount = request.FundAccount,
                        EntrustBS = request.EntrustBs,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustStatus = '0',
                        EntrustType = '0',
                        EntrustTime = response.EntrustTime,
                        EntrustProp = request.EntrustProp
                    }, needAnwser);
                },
                ExceptionHandler = ex =>
                {
                    // Only the error message is recorded here; unlike the new-share query, nothing
                    // checks whether relogin is needed.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The reply is returned after Call completes, whether the risk check or the exception
            // handler set an error or the handler filled the response.
            return reply;
        }
    }
}
