/*
 * Sends three exchange bond operations through UfxFunction calls: a BPR/BPU entrust, a bond
 * entrust and a bond withdrawal. Each method creates a Reply and configures a function on
 * SysNodeId with a fixed function number. It then attaches three callbacks: a packer, an unpacker
 * that fills reply.Response, and an exception handler that stores the message with SetError. The
 * packer writes HeaderPacker output, then a list of field declarations, then RequestPacker output,
 * then one value per declared field in the same order. After awaiting Call the reply is returned,
 * so failures routed to the exception handler reach the caller on the Reply. Only the bond entrust
 * method also forwards an order record it builds itself to UfxCallback.
 */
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

        /// <summary>
        /// Submits a BPR/BPU entrust under function 362229 and returns the entrust number and
        /// report id. Every value is taken straight from the request; unlike the other two methods,
        /// no stock account lookup is done.
        /// </summary>
        public async Task<Reply<ExtfinCbsBprBpuEntrustResponse>> ExtfinCbsBprBpuEntrust(ExtfinCbsBprBpuEntrustRequest request)
        {
            Reply<ExtfinCbsBprBpuEntrustResponse> reply = new Reply<ExtfinCbsBprBpuEntrustResponse>();

            // The function number selects the remote service, and the node id is the instance's
            // SysNodeId, which all three methods share.
            UfxFunction function = new UfxFunction(SysNodeId) { FunctionNo = 362229 };
            function.PackerHandler = (packer) =>
            {
                // Header fields come first, then this method's field list. The values below are
                // added by position, so each AddValue must sit at the same index as its AddField;
                // adding a field to one list without the other misaligns every later value.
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
                // RequestPacker runs after all field declarations and before any value is added,
                // and it receives the same request object.
                RequestPacker(packer, request);

                // Value order mirrors the field list above: OpEntrustWay fills EntrustWay,
                // ClientIP fills ClientIp, ClientMAC fills ComputerMac and StockAccount fills
                // StockAccountA.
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
                // Writes into the Response object the Reply already holds rather than creating
                // one, so reply.Response must be non-null from construction.
                ExtfinCbsBprBpuEntrustResponse response = reply.Response;
                response.EntrustNo = ExtractEntrustNo(unpacker);
                // The serial number is read from the ReportId field; if that field is absent, the
                // empty string is stored instead.
                response.SerialNo = unpacker.GetStr(UfxField.ReportId, "");
            };
            function.ExceptionHandler = (ex) =>
            {
                // Only the exception's message reaches the caller, through SetError on the same
                // reply.
                reply.SetError(ex.Message);
            };
            // The handlers above fill the reply during this call, so once it completes the reply
            // carries either unpacked data or the error message.
            await function.Call();

            return reply;
        }

        #endregion

        #region 交易所债券委托服务

        /// <summary>
        /// Places an exchange bond entrust under function 362225. Besides filling the reply, it
        /// builds an order record from the request and the returned entrust number and passes it to
        /// UfxCallback.HandleEntrustReply.
        /// </summary>
        public async Task<Reply<EntrustResponse>> SecuBprBpnEntrust(SecuBprEntrustRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            UfxFunction function = new UfxFunction(SysNodeId) { FunctionNo = 362225};
            // The stock account is resolved from the exchange type once, before packing, and the
            // packer closure captures it; no stock account value is read from the request here.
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

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                // The resolved account goes in the StockAccountA slot. Further down, OppoAgency
                // fills the OppoAgencyId field.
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
                // ExtractEntrustNo is the same helper the BPR/BPU method uses, so both methods
                // read the entrust number the same way before this one formats it.
                response.EntrustNo = ExtractEntrustNo(unpacker);

                // The raw entrust number is reformatted with the exchange type before the record
                // below is built, so the reply and the callback record carry the same formatted
                // value.
                response.EntrustNo = FormatMessage(response.EntrustNo, request.ExchangeType);

                // The record is built from the request, except InitDate, EntrustNo and
                // EntrustTime, which come from the Response; this handler sets neither InitDate
                // nor EntrustTime itself. The whole amount starts as still entrusting, status and
                // type are both '0', and the price is the expire year rate cast to double.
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

                // A null AccountCode is normalized to String.Empty, so the callback never receives
                // null in that field.
                if (String.IsNullOrEmpty(entrustInfo.AccountCode))
                {
                    entrustInfo.AccountCode = String.Empty;
                }

                // This call runs from the unpacker, so the record is only forwarded when the call
                // reaches the unpacking step. The false flag is passed as a fixed value.
                UfxCallback.HandleEntrustReply(entrustInfo, false);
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

        /// <summary>
        /// Withdraws an exchange bond entrust under function 362226. It sends a smaller field set
        /// made up of identity, account and entrust number.
        /// </summary>
        public async Task<Reply<SecuBprWithdrawResponse>> SecuBprWithdraw(SecuBprWithdrawRequest request)
        {
            Reply<SecuBprWithdrawResponse> reply = new Reply<SecuBprWithdrawResponse>();

            UfxFunction function = new UfxFunction(SysNodeId) { FunctionNo = 362226 };
            // Keeps only the first segment of the entrust number and writes it back onto the
            // caller's request object, so the caller sees the trimmed value after this method
            // returns.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);
            // Resolved before packing, the same way as in the entrust method, and captured by the
            // packer closure.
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
                // StockAccountA is fifth in this method's field list, so the resolved account must
                // be the fifth value.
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
                // If the reply lacks an EntrustNo field, the trimmed number that was sent is
                // echoed back instead.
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


        #endregion
    }
}
