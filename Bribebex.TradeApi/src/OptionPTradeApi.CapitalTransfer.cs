/*
 * Two asynchronous option-account calls, a fund transfer and a query of transferable funds, that
 * work the same way. Each creates a reply and a UfxFunction bound to this instance's t2DataHandler
 * and SysNodeId. The packer callback declares named, typed fields and then adds the request's
 * values in the same order. Call is then awaited and the reply returned. Any exception passed to
 * the function's handler becomes an error message on the reply. Only the query reads response rows
 * back.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// API期权业务
    /// </summary>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// 期权资金划转
        /// </summary>
        /// <param name="request">资金划转请求</param>
        /// <returns></returns>
        public async Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request)
        {
            // The reply is created before the function so that the packer, unpacker and exception
            // lambdas below all capture and fill this same object, which the method returns.
            var reply = new Reply<CapitalTransferResponse>();
            var function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362818,
                PackerHandler = packer =>
                {
                    // packSender runs before the field list and packRequestSender after it, so
                    // anything they add sits around these transfer fields. Keep that order when
                    // editing.
                    this.packSender(packer);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("money_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("occur_balance", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("trans_direction", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);
                    // The values below follow the field declarations above position by position.
                    // Adding, removing or reordering a field needs the matching change to its
                    // value at the same position.
                    this.packRequestSender(packer, request);

                    //添加上账务子系统参数
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.MoneyType);
                    // OccurBalance is the transfer amount, declared above as a Double field.
                    // TransDirection, declared as a Char field, carries the direction of the move.
                    packer.AddValue(request.OccurBalance);
                    packer.AddValue(request.TransDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.PtEntrustSrc);
                },
                ExceptionHandler = ex =>
                {
                    // Errors are not rethrown. The caller sees them only through the reply, so it
                    // must check the reply's error state rather than rely on an exception.
                    reply.SetError(ex.Message);
                }
            };

            // This function sets no UnPackerHandler. A reply that returns without an error carries
            // no data read from the response.
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 客户可转资金查询
        /// </summary>
        /// <param name="request">客户可转资金查询请求</param>
        /// <returns></returns>
        public async Task<Reply<ClientCapitalQryResponse>> ClientCapitalQry(ClientCapitalQryRequest request)
        {
            var reply = new Reply<ClientCapitalQryResponse>();
            // The query uses a shorter field list than the transfer. It has no money_type,
            // occur_balance, trans_direction, exchange_type or pt_entrust_src, because it asks for
            // balances rather than moving an amount.
            var function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362917,
                PackerHandler = packer =>
                {
                    this.packSender(packer);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    // As in the transfer, each value added below must sit at the same position as
                    // its field in the list above.
                    this.packRequestSender(packer, request);

                    //添加上账务子系统参数
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // reply.Result is used as a collection, with each response row appended as one
                    // ClientCapitalQryResponse. For example, rows for two currencies give two
                    // entries. If the response has no rows, IsEOF is already true and the
                    // collection is left as it was.
                    var list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        var info = new ClientCapitalQryResponse();
                        info.CurrentBalance = unpacker.GetDouble("current_balance", 0);//账户余额
                        info.EnableBalance = unpacker.GetDouble("enable_balance", 0);//可用余额
                        info.FetchBalance = unpacker.GetDouble("fetch_balance", 0);//可取余额
                        info.MoneyType = unpacker.GetStr("money_type", "");//币种
                        list.Add(info);
                        // Next moves to the following row. Without it, IsEOF would never become
                        // true and the loop would keep re-adding the same row.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Failures here are reported the same way as in the transfer, so a failed
                    // query returns a reply with an error message.
                    reply.SetError(ex.Message);
                }
            };

            await function.Call();

            // The reply is returned only after Call completes, so any rows read by the unpacker
            // callback are already in it.
            return reply;
        }

    }
}
