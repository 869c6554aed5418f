using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 交易所债券BPR/BPU委托服务

        public async Task<Reply<ExtfinCbsBprBpuEntrustResponse>> ExtfinCbsBprBpuEntrust(ExtfinCbsBprBpuEntrustRequest request)
        {
            Reply<ExtfinCbsBprBpuEntrustResponse> reply = new Reply<ExtfinCbsBprBpuEntrustResponse>();

            UfxFunction function = new UfxFunction(SysNodeId) { FunctionNo = 362229 };
            function.PackerHandler = (packer) =>
            {
                HeaderPacker(packer);
                packer.AddField(UfxField.EntrustWay, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.OpStation, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.BranchNo, T2PackerFieldType.Integer, 16000000, 4);
                packer.AddField(UfxField.ClientId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.UserToken, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.FundAccount, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.Password, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.AssetProp, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ClientIp, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ComputerMac, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.StockAccountA, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.TraderId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.OppoTraderId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ExpireYearRate, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.EntrustReference, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.OrigReportId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.Remark, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.CbpconferId, T2PackerFieldType.String, 16000000, 4);
                RequestPacker(packer, request);

                // Values must be added in exactly the order the fields were declared above.
                // Reordering either list, or adding to only one of them, shifts every later value
                // into the wrong field.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.TraderId);
                packer.AddValue(request.OppoTraderId);
                packer.AddValue(request.ExpireYearRate);
                packer.AddValue(request.EntrustReference);
                packer.AddValue(request.OrigReportId);
                packer.AddValue(request.Remark);
                packer.AddValue(request.CbpconferId);
            };
            function.UnPackerHandler = (unpacker) =>
            {
                ExtfinCbsBprBpuEntrustResponse response = reply.Response;
                response.EntrustNo = ExtractEntrustNo(unpacker);
                // ReportId is returned as the serial number. It is empty when the back office
                // omits it.
                response.SerialNo = unpacker.GetStr(UfxField.ReportId, "");
            };
            function.ExceptionHandler = (ex) =>
            {
                // Call failures are recorded on the reply rather than thrown, so callers must
                // check the reply for errors.
                reply.SetError(ex.Message);
            };
            await function.Call();

            return reply;
        }

        #endregion

        #region 交易所债券委托服务

        public async Task<Reply<EntrustResponse>> SecuBprBpnEntrust(SecuBprEntrustRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            UfxFunction function = new UfxFunction(SysNodeId) { FunctionNo = 362225};
            // The account is resolved from the exchange type before packing, and the packer lambda
            // captures it.
            string stockAccount = GetStockAccount(request.ExchangeType);

            function.PackerHandler = (packer) =>
            {
                HeaderPacker(packer);
                packer.AddField(UfxField.EntrustWay, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.OpStation, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.BranchNo, T2PackerFieldType.Integer, 16000000, 4);
                packer.AddField(UfxField.ClientId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.UserToken, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.FundAccount, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.Password, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.AssetProp, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.ExchangeType, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.StockAccountA, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.StockCode, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.EntrustAmount, T2PackerFieldType.Integer, 16000000, 4);
                packer.AddField(UfxField.EntrustBs, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ClientIp, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ComputerMac, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.PtEntrustSrc, T2PackerFieldType.Integer, 16000000, 4);
                packer.AddField(UfxField.OppoAgencyId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.OppoTraderId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.CbpconferId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.EntrustBalance, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ExpireYearRate, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.AgencyNo, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.TraderId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.RepurchaseDate, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.EntrustProp, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.OrigCbpconferId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.OrigEntrustDate, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.OppoAgencyName, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.Remark, T2PackerFieldType.String, 16000000, 4);
                RequestPacker(packer, request);

                // Same order as the field list above. stockAccount fills the StockAccountA slot,
                // and OppoAgency fills OppoAgencyId.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(stockAccount);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.EntrustBs);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.OppoAgency);
                packer.AddValue(request.OppoTraderId);
                packer.AddValue(request.CbpconferId);
                packer.AddValue(request.EntrustBalance);
                packer.AddValue(request.ExpireYearRate);
                packer.AddValue(request.AgencyNo);
                packer.AddValue(request.TraderId);
                packer.AddValue(request.RepurchaseDate);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.OrigCbpconferId);
                packer.AddValue(request.OrigEntrustDate);
                packer.AddValue(request.OppoAgencyName);
                packer.AddValue(request.Remark);

            };
            function.UnPackerHandler = (unpacker) =>
            {
                EntrustResponse response = reply.Response;
                response.EntrustNo = ExtractEntrustNo(unpacker);

                // The back-office number is rewritten together with the exchange type. This same
                // formatted number is used in the reply, in the listener event and in query
                // results, so cancels can be matched to it.
                response.EntrustNo = FormatMessage(response.EntrustNo, request.ExchangeType);

                // The new order is reported to listeners straight away, with status and type '0'.
                // The whole amount is still marked as entrusting, and the expire-year rate is used
                // as its price.
                EntrustQryResponse entrustInfo = new EntrustQryResponse()
                {
                    InitDate = response.InitDate,
                    EntrustNo = response.EntrustNo,
                    ExchangeType = request.ExchangeType,
                    StockCode = request.StockCode,
                    FundAccount = request.FundAccount,
                    EntrustBS = request.EntrustBs,
                    EntrustAmount = request.EntrustAmount,
                    EntrustingAmount = request.EntrustAmount,
                    EntrustPrice = (double)request.ExpireYearRate,
                    EntrustStatus = '0',
                    EntrustType = '0',
                    EntrustTime = response.EntrustTime,
                    EntrustProp = request.EntrustProp,
                    QuoteNo = "",
                    AccountCode = request.AccountCode
                };

                // Listeners receive an empty string rather than null when no account code was
                // given.
                if (String.IsNullOrEmpty(entrustInfo.AccountCode))
                {
                    entrustInfo.AccountCode = String.Empty;
                }

                UfxCallback.PushEntrustsChanged(entrustInfo, false);
            };
            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };
            await function.Call();

            return reply;
        }

        #endregion

        #region 交易所债券撤单服务

        public async Task<Reply<SecuBprWithdrawResponse>> SecuBprWithdraw(SecuBprWithdrawRequest request)
        {
            Reply<SecuBprWithdrawResponse> reply = new Reply<SecuBprWithdrawResponse>();

            UfxFunction function = new UfxFunction(SysNodeId) { FunctionNo = 362226 };
            // The formatted entrust number is turned back into the back-office number before
            // packing. This overwrites the caller's request object.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);
            string stockAccount = GetStockAccount(request.ExchangeType);
            function.PackerHandler = (packer) =>
            {
                HeaderPacker(packer);
                packer.AddField(UfxField.EntrustWay, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.OpStation, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.BranchNo, T2PackerFieldType.Integer, 16000000, 4);
                packer.AddField(UfxField.ClientId, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.StockAccountA, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.FundAccount, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.Password, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.UserToken, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.EntrustNo, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ClientIp, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.ComputerMac, T2PackerFieldType.String, 16000000, 4);
                packer.AddField(UfxField.PtEntrustSrc, T2PackerFieldType.Integer, 16000000, 4);
                RequestPacker(packer, request);


                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                // The StockAccountA slot takes the account resolved from the exchange type, not a
                // value from the request.
                packer.AddValue(stockAccount);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.EntrustNo);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.PtEntrustSrc);
            };
            function.UnPackerHandler = (unpacker) =>
            {
                // If the back office returns no entrust number, the number sent in the request is
                // used instead.
                reply.Response.EntrustNo = unpacker.GetStr(UfxField.EntrustNo, request.EntrustNo);
            };
            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };
            await function.Call();

            return reply;
        }

        #endregion

        #region 委托查询

        public async Task<Reply<ExtfinEntrustQyrResponse>> ExtfinEntrustQyr(ExtfinEntrustQyrRequest request)
        {
            Reply<ExtfinEntrustQyrResponse> reply = new Reply<ExtfinEntrustQyrResponse>();

            UfxFunction function = new UfxFunction(SysNodeId) { FunctionNo = 210101, ResponseHandlerEnabled = false};
            // Empty on the first call. It is rewritten before each further page request, so the
            // same packer handler sends the new position.
            string positionStr = "";
            function.PackerHandler = (packer) =>
            {
                TradePublic.AddCommReqFields(packer);
                
                packer.AddField(UfxField.ExtfinMarketCode, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.ExtfinTradeCode, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.FundAccount, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.EntrustNo, T2PackerFieldType.Number, 16000000, 4);
                packer.AddField(UfxField.EntrustStatus, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.StockCodeLabel, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.StockCode, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.EntrustBs, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.DateLable, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.BeginDate, T2PackerFieldType.Number, 16000000, 4);
                packer.AddField(UfxField.EndDate, T2PackerFieldType.Number, 16000000, 4);
                packer.AddField(UfxField.PostionType, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.PostionStr, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.RequestNum, T2PackerFieldType.Number, 16000000, 4);

                // The market and trade codes depend only on whether ExchangeType is "0". "0" sends
                // the pair ("0", "1"), and every other exchange type sends ("2", "F"). So the
                // request's ExchangeType is passed through only for "0".
                if (request.ExchangeType == "0")
                {
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue("1");
                }
                else
                {
                    packer.AddValue("2");
                    packer.AddValue("F");
                }
                
                packer.AddValue(request.FundAccount);
                // Entrust number 0 sends no single-order filter. The 0 below is sent as the
                // position type.
                packer.AddValue(0);
                // With the All option, an empty status is sent, so the status filter is not
                // applied.
                packer.AddValue(request.QueryOption == EntrustQueryOption.All ? "" : request.EntrustStatus);
                // StockCodeLabel is "1" only when a stock code is given, and "0" asks for all
                // codes. StockCode must not be null, because Length is read here.
                packer.AddValue(request.StockCode.Length == 0 ? "0" : "1");
                packer.AddValue(request.StockCode);
                packer.AddValue(request.EntrustBS);
                packer.AddValue(request.DatePosFlag);
                packer.AddValue(request.BeginDate);
                packer.AddValue(request.EndDate);
                packer.AddValue(0);
                packer.AddValue(positionStr);
                packer.AddValue(request.QueryCount);


            };
            // Declared outside the handler so it keeps counting across every page fetched through
            // Request(function, reply). The 1000 test below compares against this running total,
            // not against the rows of the current page.
            int count = 0;
            function.UnPackerHandler = (unpacker) =>
            {
                IT2ResultSet result = unpacker.GetResultSetRef(0);
                if (result == null)
                {
                    // Errors found while unpacking go through the same handler as call failures,
                    // so the caller sees them as an error on the reply.
                    function.ExceptionHandler(new Exception("订单为空"));
                    return;
                }
                // An empty result set is a valid answer. It yields an empty array and a completed
                // reply, not an error.
                if(!result.Next())
                {
                    reply.Response.Entrusts = new EntrustQryResponse[0];
                    reply.SetReply();
                    return;
                }
                // LocateCount defaults to -1 when the row has no such field, so a negative value
                // means the back office gave no row count. This is reported as an error instead of
                // returning a partial list.
                int num = result.GetInt32F(UfxField.LocateCount, -1);

                if (num < 0)
                {
                    function.ExceptionHandler(new Exception("请求笔数大于现有订单"));
                    return;
                }

                List<EntrustQryResponse> entrustList = new List<EntrustQryResponse>();
                EntrustQryResponse entrustInfo;
                for (int i = 0; i < num; i++)
                {
                    count++;
                    entrustInfo = new EntrustQryResponse()
                    {
                        DealAveragePrice = result.GetDoubleF(UfxField.HistoryAvgPrice),
                        EntrustAmount = result.GetDoubleF(UfxField.BusinessAmount),
                        EntrustBS = result.GetCharF(UfxField.BsFlag),
                        EntrustNo = FormatMessage(result.GetStrF(UfxField.EntrustNo), request.ExchangeType),
                        EntrustPrice = result.GetDoubleF(UfxField.BusinessPrice),
                        EntrustProp = result.GetStrF(UfxField.EntrustProp),
                        EntrustStatus = PackEntrustStatus(result.GetCharF(UfxField.EntrustStatus)),
                        EntrustTime = (result.GetInt32F(UfxField.EntrustTime) / 1000).ToString("D6"),
                        EntrustType = PackEntrustType(result.GetCharF(UfxField.EntrustType)),
                        ExchangeType = result.GetStrF(UfxField.ExchangeType),
                        FundAccount = result.GetStrF(UfxField.FundAccount),
                        InitDate = result.GetStrF(UfxField.EntrustDate),
                        StockCode = result.GetStrF(UfxField.StockCode),
                        StockName = result.GetStrF(UfxField.StockName),
                        RepurchaseDate = result.GetInt32F(UfxField.RepurchaseDate),
                        PtEntrustSrc = result.GetStrF(UfxField.PtEntrustSrc),
                        WithdrawAmount = result.GetDoubleF(UfxField.BusinessBalance),
                        CoveredAmount = result.GetDoubleF(UfxField.CoveredNumber),
                        CjAmount = result.GetDoubleF(UfxField.BusinessAmount) - result.GetDoubleF(UfxField.BusinessBalance),
                        CjBalance = result.GetDoubleF(UfxField.SrvFund),
                    };

                    if (entrustInfo.EntrustStatus == EntrustStatus.Partial)
                    {
                        // For partly filled orders, the shown price is BusinessBalance /
                        // BusinessAmount rounded to 3 places. For example, 10050 / 100 gives
                        // 100.5.
                        entrustInfo.EntrustPrice = Math.Round(result.GetDoubleF(UfxField.BusinessBalance) / result.GetDoubleF(UfxField.BusinessAmount), 3);
                    }

                    if(entrustInfo.EntrustStatus == EntrustStatus.PartialWithdrawn)
                    {
                        // For partly withdrawn orders, the price is WithdrawAmount /
                        // BusinessAmount rounded to 3 places, replacing BusinessPrice.
                        entrustInfo.EntrustPrice = Math.Round(result.GetDoubleF(UfxField.WithdrawAmount) / result.GetDoubleF(UfxField.BusinessAmount), 3);
                    }

                    entrustList.Add(entrustInfo);

                    // Only the last row publishes the list. Every other row advances the cursor,
                    // so each pass of the loop reads a new record.
                    if (i == num - 1)
                    {
                        reply.Response.Entrusts = entrustList.ToArray();

                        reply.SetReply();
                    }
                    else
                        result.Next();
                }
                // Fewer than 1000 rows in total ends the query with what was collected. Once 1000
                // or more have been read, the next page is requested using the serial number of
                // the row after the last one read.
                if (count < 1000)
                {
                    reply.Response.Entrusts = entrustList.ToArray();

                    reply.SetReply();
                }
                else 
                {
                    // Moves the cursor past the last row consumed by the loop, so SerialNo is read
                    // from the row that follows it.
                    result.Next();
                    int sNo = result.GetInt32F(UfxField.SerialNo);
                    // The new serial number is put in front of earlier positions, joined with "|".
                    // For example, sNo 1000 with an empty positionStr gives "1000|". The packer
                    // handler captures positionStr, so the next Request sends this value.
                    positionStr = sNo.ToString() + "|" + positionStr;
                    Request(function, reply);
                }
                
            };
            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };
            await function.Call();

            return reply;
        }

        #endregion
    }
}
