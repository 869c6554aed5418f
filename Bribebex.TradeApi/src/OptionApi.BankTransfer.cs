/*
 * Wraps four bank-related remote calls on the option trading API: querying bank details, fetching
 * a serial number, listing bank transfer records page by page, and submitting a bank-to-securities
 * transfer. Each method builds a UfxFunction bound to the shared dataHandler and SysNodeId and
 * sets its function number. It then attaches handlers that pack the request, unpack the answer
 * into a Reply and record failures, awaits Call, and returns that Reply. Failures passed to the
 * exception handler are stored on the Reply with SetError. The transfer query repeats the call,
 * carrying a position string from one page to the next.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Threading.Tasks;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Returns every bank record in the answer as a list in reply.Result; the Reply is returned
        /// even when the call fails, with its error set.
        /// </summary>
        public async Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request)
        {
            var reply = new Reply<BankInfoQryResponse>();
            // A new function object is made per call, so the handlers capture only this call's
            // reply and request.
            var func = new UfxFunction(dataHandler, SysNodeId);
            func.FunctionNo = 331157;
            func.PackerHandler = (packer) =>
            {
                // Fields are declared first; the AddValue calls below supply one value each in the
                // same order, so a field added here needs its value at the matching position
                // there.
                packer.AddField("custname", T2PackerFieldType.I, 16000000, 4);
                packer.AddField("debittype", T2PackerFieldType.C, 16000000, 4);
                packer.AddField("cashtype", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("optid", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("optname", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("marginproperty", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("clientzt", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("market", T2PackerFieldType.C, 16000000, 4);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
            };
            func.UnPackerHandler = (unpacker) =>
            {
                // Reads records until the unpacker reports end of data; an empty answer leaves
                // reply.Result empty.
                while (!unpacker.IsEOF)
                {
                    var rec = new BankInfoQryResponse
                    {
                        BankName = unpacker.GetStr("bankname", ""),
                        MoneyType = unpacker.GetStr("moneytype", ""),
                        BankNo = unpacker.GetStr("bankno", "")
                    };
                    reply.Result.Add(rec);
                    // Advancing is what moves the loop toward IsEOF; without it the same record
                    // would be added again on every pass.
                    unpacker.Next();
                }
            };
            // The error message is stored on the reply, so callers check the reply for failure.
            func.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };

            // All handlers are attached before the call is awaited, since they are what fill the
            // reply.
            await func.Call();
            return reply;
        }

        /// <summary>
        /// Returns a single serial number in reply.Response rather than a list.
        /// </summary>
        public async Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request)
        {
            var reply = new Reply<SerialNoQryResponse>();
            var func = new UfxFunction(dataHandler, SysNodeId);
            func.FunctionNo = 332253;
            func.PackerHandler = (packer) =>
            {
                packer.AddField("custname", T2PackerFieldType.I, 16000000, 4);
                packer.AddField("debittype", T2PackerFieldType.C, 16000000, 4);
                packer.AddField("cashtype", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("optid", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("optname", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("marginproperty", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("clientzt", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("market", T2PackerFieldType.C, 16000000, 4);
                packer.AddField("bankno", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("moneytype", T2PackerFieldType.S, 16000000, 4);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.BankNo);
                packer.AddValue(request.MoneyType);
            };
            func.UnPackerHandler = (unpacker) =>
            {
                // Only the current record is read; if the serialno field is absent the value falls
                // back to 0.
                reply.Response.SerialNo = unpacker.GetInt("serialno", 0);
            };
            func.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };

            await func.Call();
            return reply;
        }

        /// <summary>
        /// Collects transfer records across pages into one reply. The request is resent with the
        /// position of the last record received until a short or empty page, or an error, ends the
        /// loop.
        /// </summary>
        public async Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request)
        {
            var reply = new Reply<BankTransferQryResponse>();
            int count = request.QueryRequestNum;
            // Held outside the loop so each page's request starts after the last record of the
            // previous page; the first page uses the caller's position string.
            string positionStr = request.PositionStr;
            do
            {
                // Reset per page; the unpacker closure increments it, so after Call it holds the
                // number of records in this page only.
                count = 0;
                var func = new UfxFunction(dataHandler, SysNodeId);
                func.FunctionNo = 332250;
                func.PackerHandler = (packer) =>
                {
                    packer.AddField("custname", T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("debittype", T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("cashtype", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("optid", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("optname", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("marginproperty", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("clientzt", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("market", T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("entrustno", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("actionin", T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("positionstr", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("querynum", T2PackerFieldType.I, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ActionIn);
                    // Sends the running position, not request.PositionStr, which is what moves the
                    // query forward.
                    packer.AddValue(positionStr);
                    // The page size stays the caller's value on every page and is also the
                    // threshold in the loop condition.
                    packer.AddValue(request.QueryRequestNum);
                };
                func.UnPackerHandler = (unpacker) =>
                {
                    while (!unpacker.IsEOF)
                    {
                        var rec = new BankTransferQryResponse
                        {
                            EntrustTime = unpacker.GetInt("entrusttime", 0),
                            BankName = unpacker.GetStr("bankname", ""),
                            EntrustNo = unpacker.GetStr("entrustno", ""),
                            MoneyType= unpacker.GetStr("moneytype", ""),
                            TransName = unpacker.GetStr("transname", ""),
                            OccurBalance = unpacker.GetDouble("occurbalance", 0),
                            BktransStatus = unpacker.GetChar("bktrans_status", '\0'),
                            CancelInfo = unpacker.GetStr("canceinfo", ""),
                            BankErrorInfo= unpacker.GetStr("bkerrorinfo", ""),
                            PositionStr= unpacker.GetStr("positionstr", "")
                        };
                        // Each record overwrites the position, so after the page it holds the last
                        // record's position string.
                        positionStr = rec.PositionStr;
                        reply.Result.Add(rec);
                        //设置读取位置到下一条
                        unpacker.Next();
                        count++;
                    }
                };
                func.ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                };

                // Example: with QueryRequestNum 50, a first page of 50 records repeats the call
                // from the 50th record's position; a second page of 20 stops the loop with 70
                // records in reply.Result. With QueryRequestNum 0, pages continue until one comes
                // back empty.
                await func.Call();
            } while (reply.HasError == false && count > 0 && count >= request.QueryRequestNum);
            return reply;
        }

        /// <summary>
        /// Submits the transfer and returns its entrust number in reply.Response.
        /// </summary>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            var reply = new Reply<BankSecuTransferResponse>();
            var func = new UfxFunction(dataHandler, SysNodeId);
            func.FunctionNo = 332251;
            func.PackerHandler = (packer) =>
            {
                packer.AddField("custname", T2PackerFieldType.I, 16000000, 4);
                packer.AddField("debittype", T2PackerFieldType.C, 16000000, 4);
                packer.AddField("cashtype", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("optid", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("optname", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("marginproperty", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("clientzt", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("market", T2PackerFieldType.C, 16000000, 4);
                packer.AddField("bankpassword", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("fundpassword", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("moneytype", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("bankno", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("occurbalance", T2PackerFieldType.S, 16000000, 4);
                packer.AddField("transferdirection", T2PackerFieldType.C, 16000000, 4);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.BankPassword);
                packer.AddValue(request.FundPassword);
                packer.AddValue(request.MoneyType);
                packer.AddValue(request.BankNo);
                packer.AddValue(request.OccurBalance);
                packer.AddValue(request.TransferDirection);
            };
            func.UnPackerHandler = (unpacker) =>
            {
                // Reads the entrust number from the current record of the answer, defaulting to an
                // empty string when absent.
                reply.Response.EntrustNo = unpacker.GetStr("entrustno", "");
            };
            func.ExceptionHandler = (ex) =>
            {
                // Only a UfxException carries a buffer with the server's answer; other exceptions
                // go straight to SetError.
                var temp = ex as UfxException;
                if (temp != null)
                {
                    var buff = temp.Buffer;
                    var unpacker = UcfContext.T2.GetT2UnPacker(buff);
                    var response = reply.Response;
                    var iRetcode = unpacker.GetInt("retcode");
                    // For return code -65 the entrust number is still copied from the error
                    // answer, so the caller can get both an error and an entrust number; other
                    // codes leave it unset.
                    if (iRetcode == -65)
                    {
                        response.EntrustNo = unpacker.GetStr("entrustno", "");
                    }
                    // Releases the unpacker taken from UcfContext.T2 above; it is acquired and
                    // released only on this path.
                    UcfContext.T2.ReleaseT2UnPacker(unpacker);
                }
                // Set on every path through this handler, including the -65 case, so the reply
                // reports an error whenever this handler runs.
                reply.SetError(ex.Message);
            };

            await func.Call();
            return reply;
        }
    }
}
