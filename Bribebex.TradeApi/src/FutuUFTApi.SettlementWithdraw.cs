/*
 * Wraps five back-end UFX calls as async methods that each return a Reply: a settlement query, an
 * order withdrawal, a deal subscription, a bank info query and a serial number query. Each method
 * builds a new UfxFunction around the shared DataHandler and sets a function number. It then
 * supplies callbacks: a packer that declares request fields and then adds values in the same
 * order, an unpacker that copies result fields into the reply, and an exception handler that
 * records the message as the reply's error. The callbacks capture the local reply, so it is filled
 * during the awaited Call and returned afterwards.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using Newtonsoft.Json;
using TORREBEX.Communication;
using TORREBEX.Log;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class FutuUFTApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// Fetches settlement dates as one newline-separated text block, using the function number
        /// from FutuFunctionKey.
        /// </summary>
        public async Task<Reply<FutuQrySettlementResponse>> FutuQrySettlement(FutuQrySettlementRequest request)
        {
            var reply = new Reply<FutuQrySettlementResponse>();
            await new UfxFunction(DataHandler)
            {
                FunctionNo = FutuFunctionKey.FUNC_SETTLEMENTINFO_QRY,
                PackerHandler = (packer) =>
                {
                    // Twelve fields are declared here and twelve values are added below in the
                    // same order. Adding or moving a field means putting its value at the matching
                    // position in the value list.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("init_date", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("field_6472", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("moneytype", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("field_7672", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // InitDate is added twice, filling the positions declared for init_date and
                    // field_6472.
                    packer.AddValue(request.InitDate);
                    packer.AddValue(request.InitDate);
                    // The last two positions, moneytype and field_7672, receive the literal string
                    // "0" rather than values from the request.
                    packer.AddValue("0");
                    packer.AddValue("0");
                },
                UnPackerHandler = (unpacker) =>
                {
                    var sb = new StringBuilder();
                    // Walks every returned row until IsEOF, calling Next after each read, and
                    // writes each settle_date as one line. Two rows with dates A and B give "A", a
                    // newline, "B" and a newline. Zero rows leave Content as an empty string.
                    while (!unpacker.IsEOF)
                    {
                        sb.AppendLine(unpacker.GetStr("settle_date"));
                        unpacker.Next();
                    }
                    reply.Response.Content = sb.ToString();
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the exception message is kept on the reply; the exception itself is not
                    // rethrown here.
                    reply.SetError(ex.Message);
                },
            }.Call();
            // The same reply object is returned once Call completes, holding either the result or
            // the error set by the exception handler.
            return reply;
        }

        /// <summary>
        /// Sends a withdrawal for one entrust number and reads back the resulting entrust status
        /// and withdrawn amount.
        /// </summary>
        public async Task<Reply<FutuWithdrawResponse>> FutuWithdraw(FutuWithdrawRequest request)
        {
            var reply = new Reply<FutuWithdrawResponse>();
            await new UfxFunction(DataHandler)
            {
                FunctionNo = FutuFunctionKey.FUNC_ORDERACTION,
                PackerHandler = (packer) =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // EntrustNo is passed through ToString so the value matches the String type
                    // declared for entrust_no.
                    packer.AddValue(request.EntrustNo.ToString());
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Reads only the unpacker's current row, with no loop or Next call, so any
                    // further rows are not read.
                    reply.Response.EntrustStatus = unpacker.GetChar("entrust_status");
                    reply.Response.WithdrawAmount = unpacker.GetInt("withdraw_amount");
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }

        /// <summary>
        /// Registers a deal subscription for a branch and fund account. There is no unpacker, so
        /// the reply carries no payload, only a possible error.
        /// </summary>
        public async Task<Reply> FutuSubscribe2(FutuSubscribeRequest request)
        {
            var reply = new Reply();
            await new UfxFunction(DataHandler)
            {
                FunctionNo = FutuFunctionKey.FUNC_QH_ENTRUST_DEAL_SUBSCRIBE,
                PackerHandler = (packer) =>
                {
                    // Only two fields are packed here, whereas the other calls also send the
                    // station, client, credential and asset_prop fields.
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.FundAccount);
                },
                ESBHandler = (esbmsg) =>
                {
                    // The ESB callback edits the outgoing message: item 53 receives the request's
                    // IssueType as an integer, and item 54 receives the message's own body as raw
                    // data.
                    esbmsg.GetItem(53).SetInt(request.IssueType, 0);
                    esbmsg.GetItem(54).SetRawData(esbmsg.MsgBody);
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }

        /// <summary>
        /// Lists the bank entries available to an account. The function number is written as a
        /// literal rather than a FutuFunctionKey constant.
        /// </summary>
        public async Task<Reply<BankInfoQryResponse>> FutuBankInfoQry(BankInfoQryRequest request)
        {
            var reply = new Reply<BankInfoQryResponse>();
            await new UfxFunction(DataHandler)
            {
                FunctionNo = 331157,
                PackerHandler = (packer) =>
                {
                    // The field order here starts with branch_no before op_entrust_way, unlike the
                    // first two methods. The values below follow this same order.
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are appended directly to the existing reply.Result; no new list is
                    // created here. Zero rows leave that list as it was.
                    var list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // Each row becomes one BankInfoQryResponse, with bank_name, moneytype and
                        // bank_no all read as strings.
                        var item = new BankInfoQryResponse
                        {
                            BankName = unpacker.GetStr("bank_name"),
                            MoneyType = unpacker.GetStr("moneytype"),
                            BankNo = unpacker.GetStr("bank_no"),
                        };
                        list.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }

        /// <summary>
        /// Queries a serial number for a given bank and currency on the account.
        /// </summary>
        public async Task<Reply<SerialNoQryResponse>> SerialNoQry(SerialNoQryRequest request)
        {
            var reply = new Reply<SerialNoQryResponse>();
            await new UfxFunction(DataHandler)
            {
                FunctionNo = 332253,
                PackerHandler = (packer) =>
                {
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("bank_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("moneytype", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // BankNo and MoneyType fill the last two positions, after the shared account
                    // and credential fields.
                    packer.AddValue(request.BankNo);
                    packer.AddValue(request.MoneyType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // serial_no is read as an int from the current row only. Any later rows are
                    // not visited.
                    reply.Response.SerialNo = unpacker.GetInt("serial_no");
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }
    }
}
