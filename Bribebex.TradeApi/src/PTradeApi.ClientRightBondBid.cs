/*
 * Wraps four UFX functions as async methods on PTradeApi: adding client rights, querying them, and
 * placing the two kinds of bond bid entrust. Each method builds a UfxFunction for SysNodeId from a
 * function number and three callbacks. The packer declares named columns and then adds one value
 * per column in the same order. The unpacker copies result columns into reply.Response, and the
 * exception handler stores the exception message with SetError. The reply is returned only after
 * Call has been awaited, so callers should check HasError before reading Response.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// Sends function 362971 with the account identity columns plus request.ClientRights under
        /// "khqx". No result column is copied into Response, so success shows only as a reply with
        /// no error.
        /// </summary>
        public async Task<Reply<ClientRightAddResponse>> AddClientRight(ClientRightAddRequest request)
        {
            // Created before the call so that the packer, unpacker and exception closures all
            // capture and write to this one instance.
            var reply = new Reply<ClientRightAddResponse>();
            await new UfxFunction(SysNodeId) { FunctionNo = 362971,
                PackerHandler = packer =>
                {
                    // HeaderPacker runs first. Each AddField below names a column, and the
                    // AddValue block must supply exactly one value per column in the same
                    // position, here 13 of each.
                    HeaderPacker(packer);
                    packer.AddField("oper_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("khh", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pwd", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("usergsyzpj", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zclx", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("macaddr", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("hdinfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("YybMac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("khqx", T2PackerFieldType.String, 16000000, 4);
                    // Keep RequestPacker between the field list and the value list: add any new
                    // column above it and its value at the matching position below.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientGuid);
                    // The last value pairs with "khqx", the one column this function sends beyond
                    // the account columns that QueryClientRight also sends.
                    packer.AddValue(request.ClientRights);
                },
                UnPackerHandler = unpacker =>
                {
                    var response = reply.Response;
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception's message reaches the reply; the failure is reported
                    // through the Reply rather than as a faulted Task.
                    reply.SetError(ex.Message);
                },
            }.Call();
            // Callers must check HasError before relying on Response.
            return reply;
        }
        /// <summary>
        /// Calls function 362970 with the same account columns as AddClientRight minus "khqx". It
        /// returns the rights string that the server sends back under that same column name.
        /// </summary>
        public async Task<Reply<ClientRightQryResponse>> QueryClientRight(ClientRightQryRequest request)
        {
            // The context carries request and reply into the method-group callbacks. Both fields
            // must be assigned before Call, because PackRequest reads request and the other two
            // callbacks write to reply.
            var context = new ClientRightQryContext();
            context.request = request;
            context.reply = new Reply<ClientRightQryResponse>();
            // Method groups take the place of the lambdas used by the other methods; each callback
            // reads or writes the context that the delegate is bound to.
            await new UfxFunction(SysNodeId) { FunctionNo = 362970,
                PackerHandler = context.PackRequest,
                UnPackerHandler = context.ReadClientRights,
                ExceptionHandler = context.HandleQryError,
            }.Call();
            return context.reply;
        }
        private sealed partial class ClientRightQryContext
        {
            /// <summary>
            /// Set by QueryClientRight before the call; PackRequest reads every value it sends from
            /// here.
            /// </summary>
            public ClientRightQryRequest request;
            /// <summary>
            /// Created before the call. ReadClientRights fills Response.ClientRights here, and
            /// HandleQryError records failures here.
            /// </summary>
            public Reply<ClientRightQryResponse> reply;

            /// <summary>
            /// Packs function 362970 with AddClientRight's account fields, without the rights.
            /// </summary>
            internal void PackRequest(IT2Packer packer)
            {
                HeaderPacker(packer);
                packer.AddField("oper_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("khh", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("zjzh", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("pwd", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("usergsyzpj", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("zclx", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("macaddr", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("ip", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("hdinfo", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("YybMac", T2PackerFieldType.String, 16000000, 4);
                // Values follow in the order of the 12 columns above. The four terminal columns,
                // macaddr, ip, hdinfo and YybMac, take ClientMAC, ClientIP, ClientInfo and
                // ClientGuid in that order.
                RequestPacker(packer, request);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientGuid);
            }

            /// <summary>
            /// Copies the string column "khqx" into Response.ClientRights without checking HasError
            /// first, unlike the two entrust unpackers.
            /// </summary>
            internal void ReadClientRights(IT2UnPacker unpacker)
            {
                reply.Response.ClientRights = unpacker.GetStr("khqx");
            }
            /// <summary>
            /// Works the same way as the inline handlers: the query reports failure only through
            /// the reply's error message.
            /// </summary>
            internal void HandleQryError(Exception ex)
            {
                reply.SetError(ex.Message);
            }
        }
        /// <summary>
        /// Sends function 362238 with 30 columns and returns the entrust number from the result.
        /// The columns cover account identity, the shareholder account resolved from ExchangeType,
        /// price, investor and channel details, and terminal info.
        /// </summary>
        public async Task<Reply<BondBidAnsEntrustResponse>> BondBidAnsEntrust(BondBidAnsEntrustRequest request)
        {
            var reply = new Reply<BondBidAnsEntrustResponse>();
            // Resolved once before the call, so the packer closure only adds the captured value
            // under "gddm". ExchangeType itself is not sent by this function.
            var stockAccount = GetStockAccount(request.ExchangeType);
            await new UfxFunction(SysNodeId) { FunctionNo = 362238,
                PackerHandler = packer =>
                {
                    // The header comes before every entrust column, as in the other three
                    // functions of this file.
                    HeaderPacker(packer);
                    packer.AddField("oper_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("khh", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pwd", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("usergsyzpj", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zclx", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("gddm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zqdm", T2PackerFieldType.String, 16000000, 4);
                    // "wtsl" is declared Int here, while BondBidAskEntrust declares it as String.
                    // Keep the declared type in step with EntrustAmount when editing either
                    // method.
                    packer.AddField("wtsl", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("wtjg", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("yyb_dm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("tzzbm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("tzzmc_zw", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("tzzlx", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("cjh", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("lrxhth", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("yzxm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("jehsfs", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("khd", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("cptm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("macaddr", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("hdinfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("YybMac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("gddm2", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zcdydm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ptlyxt", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("rowmix", T2PackerFieldType.Char, 16000000, 4);
                    // The 30 AddValue calls below must stay aligned, position by position, with
                    // the 30 columns declared above.
                    RequestPacker(packer, request);
                    
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // The captured shareholder account fills "gddm", the ninth column.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.TraderId);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.OrderNo);
                    packer.AddValue(request.ChannelNo);
                    packer.AddValue(request.BidId);
                    packer.AddValue(request.BidDealWay);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                    // The final value pairs with "rowmix", the only Char column declared after the
                    // account block.
                    packer.AddValue(request.AnonymousFlag);
                },
                UnPackerHandler = unpacker =>
                {
                    // Once an error has been recorded on the reply, this guard leaves EntrustNo
                    // unset.
                    if (!reply.HasError)
                    {
                        // BondBidAskEntrust uses the same extraction and the same "htxh"
                        // formatting, so both entrust types report their number in one form.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "htxh");
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The message is stored on the reply, and the guard in the unpacker checks for
                    // it.
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }
        /// <summary>
        /// Sends function 362237 with 24 columns. Unlike BondBidAnsEntrust, it also sends
        /// ExchangeType under "jyjb" and refers to an earlier order through OrigEntrustNo ("wtbh")
        /// and JoinInitDate ("ccrq"). It has no price or investor columns.
        /// </summary>
        public async Task<Reply<BondBidAskEntrustResponse>> BondBidAskEntrust(BondBidAskEntrustRequest request)
        {
            var reply = new Reply<BondBidAskEntrustResponse>();
            // As in BondBidAnsEntrust, the shareholder account is computed outside the packer and
            // sent under "gddm". Here ExchangeType is also sent as a separate value.
            var stockAccount = GetStockAccount(request.ExchangeType);
            await new UfxFunction(SysNodeId) { FunctionNo = 362237,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("oper_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("khh", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pwd", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("usergsyzpj", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zclx", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("gddm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zqdm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("jyjb", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("wtfs", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("wtbh", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ccrq", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("wtsl", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("yzxm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("cptm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("macaddr", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("hdinfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("YybMac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("gddm2", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("zcdydm", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ptlyxt", T2PackerFieldType.Int, 16000000, 4);
                    RequestPacker(packer, request);
                    
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.OrigEntrustNo);
                    // JoinInitDate fills "ccrq", declared Int; the only other Int columns here are
                    // branch_no and ptlyxt.
                    packer.AddValue(request.JoinInitDate);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.BidId);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    // The last of 24 values, paired with "ptlyxt"; this function declares no
                    // "rowmix" column.
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // This is the same guard as in the answer entrust: no entrust number is
                    // written after an error.
                    if (!reply.HasError)
                    {
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "htxh");
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            // Returned after Call completes. A failure passed to the handler shows up as HasError
            // on the reply rather than as an exception.
            return reply;
        }
    }
}
