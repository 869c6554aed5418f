/*
 * Sends trade and query commands through SendCmdPacket and turns each reply into a typed response
 * wrapped in a Reply. Every method follows the same path. It takes a Command from CommandManager
 * and copies request.port onto it as ServerPort. It sets CustomData from the request, first
 * building a CustomPacketData from the request and storing it back on the request when none is
 * set. It then awaits SendCmdPacket and counts the call as successful only when a reply came back
 * whose Command value, compared as an integer, equals one expected eMessageType. That flag and a
 * lambda, which converts the reply's FieldContent with GetGbkStr and passes it to the response
 * constructor, go to Reply.GetNewReply.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using TORREBEX.Communication;
using LogHelper = TORREBEX.Log.Log;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 普通交易api调用
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 收益凭证申报-报文
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> IncomeEntrust(IncomeEntrustRequest request)
        {
            // The Command is taken from a CommandManager property and then configured in place.
            // Its ServerPort and CustomData must both be set before SendCmdPacket runs, because
            // the send receives only the command object.
            Command cmd = CommandManager.IncomeEntrust;

            // request.port is copied onto the command with no check here, so whatever port the
            // request carries is the one this call targets.
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            // When the caller supplied no payload, one is built from the request itself. The
            // chained assignment stores it on both the command and the request, so a second call
            // with the same request object finds CustomData already set and sends that stored
            // object without rebuilding it.
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new IncomeEntrustRequest.CustomPacketData(request);
            }

            // The code treats a null result from SendCmdPacket as a failure rather than an error,
            // as the next line shows.
            ICmdPacket packet = await SendCmdPacket(cmd);
            // Success needs both a reply and a matching message type. Because && short-circuits, a
            // null packet gives false without reading packet.Command. Both sides are cast to int
            // so the reply's command value can be compared with an eMessageType member. For
            // example, a reply whose Command.Value has the same integer as
            // eMessageType.IncomeEntrust gives true, and any other integer gives false.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.IncomeEntrust;
            return Reply<EntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                // The lambda is not run here, and GetNewReply decides whether and when to call it.
                // The assignment writes the GetGbkStr result back into packet.FieldContent before
                // the value reaches the EntrustResponse constructor, so the packet itself holds
                // the converted text afterwards.
                return new EntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        /// 收益凭证撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<IncomeWithdrawResponse>> IncomeWithdraw(IncomeWithdrawRequest request)
        {
            // Same configure, send and check sequence as IncomeEntrust, but it uses the withdraw
            // command and the withdraw request's own nested CustomPacketData type.
            Command cmd = CommandManager.IncomeWithdraw;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                // The payload type here is IncomeWithdrawRequest.CustomPacketData. Each method
                // builds the nested type of its own request class, so a payload built here belongs
                // to this request alone.
                cmd.CustomData = request.CustomData = new IncomeWithdrawRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // A withdraw counts as done only when the reply carries eMessageType.RetractIncome.
            // IncomeBondWithdraw and IncomeBondPutBackWithdraw test for this same code, so the
            // code alone does not say which of the three produced the reply.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.RetractIncome;
            return Reply<IncomeWithdrawResponse>.GetNewReply(isSucceed
            , () =>
            {
                // The converted content becomes an IncomeWithdrawResponse, and the packet keeps
                // the converted form.
                return new IncomeWithdrawResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        ///金融类券业务普通买入-场外业务（02）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinBpnEntrustResponse>> ExtfinBpnEntrust(ExtfinBpnEntrustRequest request)
        {
            // The off-exchange buy uses CommandManager.ExtfinBpnEntrust. Its reply check below is
            // shared with the other Extfin entry calls.
            Command cmd = CommandManager.ExtfinBpnEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinBpnEntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // ExtfinEntrust is the expected reply for four calls here: ExtfinBpnEntrust,
            // ExtfinBprEntrust, ExtfinCbsEntrust and ExtfinCbsBprBpuEntrust. Which one a reply
            // answers is known only from the method that awaited it.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.ExtfinEntrust;
            return Reply<ExtfinBpnEntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                // The response type differs per method even though the reply code is shared. Here
                // the converted FieldContent feeds ExtfinBpnEntrustResponse.
                return new ExtfinBpnEntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        ///金融类券业务指定交易买入-场内业务（04）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinBprEntrustResponse>> ExtfinBprEntrust(ExtfinBprEntrustRequest request)
        {
            // The on-exchange variant differs from ExtfinBpnEntrust only in the command, the
            // request type and the response type. The send and the success test are the same.
            Command cmd = CommandManager.ExtfinBprEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                // This constructor runs only when the request has no CustomData. A caller who sets
                // CustomData beforehand bypasses it, and that object is sent as given.
                cmd.CustomData = request.CustomData = new ExtfinBprEntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // Same ExtfinEntrust test as the other Extfin entry calls. A reply carrying the
            // ExtfinConfirm or ExtfinWithdraw code counts as a failure here.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.ExtfinEntrust;
            return Reply<ExtfinBprEntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtfinBprEntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        ///金融类券业务成本申报（买入）类（06）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinCbsEntrustResponse>> ExtfinCbsEntrust(ExtfinCbsEntrustRequest request)
        {
            // The cost-declaration buy is sent with CommandManager.ExtfinCbsEntrust. Its
            // confirmation and its cancellation go out through ExtfinCbsConfirm and
            // ExtfinWithdraw.
            Command cmd = CommandManager.ExtfinCbsEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinCbsEntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // The entry is reported successful once a reply with the ExtfinEntrust code arrives.
            // The confirm step is a separate call with its own reply code.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.ExtfinEntrust;
            return Reply<ExtfinCbsEntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtfinCbsEntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        ///金融类券业务（06）成本申报（买入）确认
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinCbsConfirmResponse>> ExtfinCbsConfirm(ExtfinCbsConfirmRequest request)
        {
            // The command comes from CommandManager.ExtfinConfirm, while the method and request
            // names carry Cbs. The reply test below uses eMessageType.ExtfinConfirm to match this
            // command.
            Command cmd = CommandManager.ExtfinConfirm;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinCbsConfirmRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // ExtfinConfirm is checked only here, so a plain ExtfinEntrust reply to this command
            // would not count as success.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.ExtfinConfirm;
            return Reply<ExtfinCbsConfirmResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtfinCbsConfirmResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        ///金融类券业务成本申报（买入）撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinWithdrawResponse>> ExtfinWithdraw(ExtfinWithdrawRequest request)
        {
            // The cancellation is sent with CommandManager.ExtfinWithdraw and the
            // ExtfinWithdrawRequest payload, built on demand as in the other methods.
            Command cmd = CommandManager.ExtfinWithdraw;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinWithdrawRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // This call expects ExtfinWithdraw, a code separate from the ExtfinEntrust code the
            // entry calls use, so a reply to an entry call cannot pass this test.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.ExtfinWithdraw;
            return Reply<ExtfinWithdrawResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtfinWithdrawResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        ///金融类券业务分仓（转入/转出）类（08）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinCbsBprBpuEntrustResponse>> ExtfinCbsBprBpuEntrust(ExtfinCbsBprBpuEntrustRequest request)
        {
            // The transfer-in and transfer-out entry uses its own command, but its reply test is
            // the shared ExtfinEntrust code.
            Command cmd = CommandManager.ExtfinCbsBprBpuEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinCbsBprBpuEntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // This is the fourth method that accepts ExtfinEntrust, so its success flag has the
            // same meaning as ExtfinBpnEntrust's.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.ExtfinEntrust;
            return Reply<ExtfinCbsBprBpuEntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtfinCbsBprBpuEntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        ///兼容报文-证券指定交易买入-场内业务
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> SecuBprBpnEntrust(SecuBprEntrustRequest request)
        {
            // The method takes a SecuBprEntrustRequest, while its command is SecuBprBpnEntrust.
            // The payload is the request's nested CustomPacketData.
            Command cmd = CommandManager.SecuBprBpnEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new SecuBprEntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // SecuEntrust is also the code ThirdBoardEntrust accepts. Both return a plain
            // EntrustResponse, so their results have the same shape.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.SecuEntrust;
            return Reply<EntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new EntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 网上证券指定交易撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuBprWithdrawResponse>> SecuBprWithdraw(SecuBprWithdrawRequest request)
        {
            // The cancellation of a designated-trade entry is sent with
            // CommandManager.SecuBprWithdraw.
            Command cmd = CommandManager.SecuBprWithdraw;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new SecuBprWithdrawRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects eMessageType.RetractSecu, which no other method here checks. The income
            // withdraw calls test for RetractIncome instead.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.RetractSecu;
            return Reply<SecuBprWithdrawResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new SecuBprWithdrawResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        /// 查询委托信息（通用类查找）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinEntrustQyrResponse>> QueryExtfinEntrust(ExtfinEntrustQyrRequest request)
        {
            // The general entrust query follows the same pattern. Its request, command and reply
            // code all carry the QueryExtfinEntrust name.
            Command cmd = CommandManager.QueryExtfinEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinEntrustQyrRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // For the query methods the expected reply code has the same name as the command, so a
            // mismatch means the reply belongs to some other request.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryExtfinEntrust;
            return Reply<ExtfinEntrustQyrResponse>.GetNewReply(isSucceed
            , () =>
            {
                // The whole converted FieldContent goes to ExtfinEntrustQyrResponse in one piece,
                // and no records are split out in this method.
                return new ExtfinEntrustQyrResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        /// 查询合同信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinContractQyrResponse>> QueryExtfinContract(ExtfinContractQyrRequest request)
        {
            // The contract query sends CommandManager.QueryExtfinContract with a payload built
            // from ExtfinContractQyrRequest when none is set.
            Command cmd = CommandManager.QueryExtfinContract;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinContractQyrRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // Success requires the QueryExtfinContract code. Any other integer, including another
            // query's code, gives false.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryExtfinContract;
            return Reply<ExtfinContractQyrResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtfinContractQyrResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        /// 成本申报（买入）场外-场内指定撤消委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinCbsBprBptQyrResponse>> QueryExtfinCbsBprBpt(ExtfinCbsBprBptQyrRequest request)
        {
            // This query for cancelled designated-trade entries sends
            // CommandManager.QueryExtfinCbsBprBpt.
            Command cmd = CommandManager.QueryExtfinCbsBprBpt;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinCbsBprBptQyrRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // The query is checked against QueryExtfinCbsBprBpt, again paired by name with its
            // command.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryExtfinCbsBprBpt;
            return Reply<ExtfinCbsBprBptQyrResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtfinCbsBprBptQyrResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        /// 查询网上证券指定交易委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuBprEntrustQyrResponse>> QuerySecuBprEntrust(SecuBprEntrustQyrRequest request)
        {
            // The designated-trade entrust query uses the SecuBpr command group, not the Extfin
            // one.
            Command cmd = CommandManager.QuerySecuBprEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new SecuBprEntrustQyrRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects QuerySecuBprEntrust. The entry call in the same group expects
            // SecuEntrust, so the two cannot be confused by code.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QuerySecuBprEntrust;
            return Reply<SecuBprEntrustQyrResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new SecuBprEntrustQyrResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }

        /// <summary>
        /// 查询转账转托类信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinTransinfoQyrResponse>> QueryExtfinTransinfo(ExtfinTransinfoQyrRequest request)
        {
            // The transfer information query sends CommandManager.QueryExtfinTransinfo.
            Command cmd = CommandManager.QueryExtfinTransinfo;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtfinTransinfoQyrRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It succeeds only on a QueryExtfinTransinfo reply, whose converted content becomes
            // ExtfinTransinfoQyrResponse.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryExtfinTransinfo;
            return Reply<ExtfinTransinfoQyrResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtfinTransinfoQyrResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        ///内部约定文件申购
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<InsideFundSubcribeResponse>> InsideFundSubcribe(InsideFundSubcribeRequest request)
        {
            // The subscription is sent with CommandManager.InsideFundSubcribe, and the spelling of
            // the name is used as it stands in the command, the reply code and the types.
            Command cmd = CommandManager.InsideFundSubcribe;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new InsideFundSubcribeRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects InsideFundSubcribe. No other method here accepts this code.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.InsideFundSubcribe;
            return Reply<InsideFundSubcribeResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new InsideFundSubcribeResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 质押式回购资金融出份额查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BondImpawnQryResponse>> QueryBondImpawn(BondImpawnQryRequest request)
        {
            // The public method is named QueryBondImpawn, but the command it sends is
            // CommandManager.InqBondImpawn.
            Command cmd = CommandManager.InqBondImpawn;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new BondImpawnQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // The reply test uses eMessageType.InqBondImpawn, matching the command's name rather
            // than the method's.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.InqBondImpawn;
            return Reply<BondImpawnQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new BondImpawnQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 查询三板新股基本信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ThirdBoardNewShareInfoResponse>> QueryThirdBoardNewShareInfo(ThirdBoardNewShareInfoRequest request)
        {
            // The new-share information query sends CommandManager.QueryThirdBoardNewShareInfo.
            Command cmd = CommandManager.QueryThirdBoardNewShareInfo;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ThirdBoardNewShareInfoRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It succeeds on QueryThirdBoardNewShareInfo. The entry call for the same board,
            // ThirdBoardEntrust, expects a different code.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryThirdBoardNewShareInfo;
            return Reply<ThirdBoardNewShareInfoResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ThirdBoardNewShareInfoResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 申购，转让，转托管（证券报文）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> ThirdBoardEntrust(EntrustRequest request)
        {
            // This method sends CommandManager.ThirdBoardNewShareEntrust but takes the general
            // EntrustRequest, so the payload built below is EntrustRequest.CustomPacketData.
            Command cmd = CommandManager.ThirdBoardNewShareEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new EntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It accepts SecuEntrust, the same code SecuBprBpnEntrust checks, and not a code
            // specific to this board.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.SecuEntrust;
            return Reply<EntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new EntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 收益凭证（债券正回购）申报
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<IncomeBondEntrustResponse>> IncomeBondEntrust(IncomeBondEntrustRequest request)
        {
            // The entry is sent with CommandManager.IncomeBondEntrust and an
            // IncomeBondEntrustRequest payload.
            Command cmd = CommandManager.IncomeBondEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new IncomeBondEntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // IncomeEntrust is accepted here as it is by IncomeEntrust and
            // IncomeBondPutBackEntrust. Three methods share this success code.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.IncomeEntrust;
            return Reply<IncomeBondEntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new IncomeBondEntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 收益凭证（债券正回购）撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<IncomeBondWithdrawResponse>> IncomeBondWithdraw(IncomeBondWithdrawRequest request)
        {
            // The cancellation is sent with CommandManager.IncomeBondWithdraw.
            Command cmd = CommandManager.IncomeBondWithdraw;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new IncomeBondWithdrawRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects RetractIncome, like the other two income withdraw calls, and the
            // converted text becomes IncomeBondWithdrawResponse.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.RetractIncome;
            return Reply<IncomeBondWithdrawResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new IncomeBondWithdrawResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 收益凭证（债券逆回购）申报
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<IncomeBondPutBackEntrustResponse>> IncomeBondPutBackEntrust(IncomeBondPutBackEntrustRequest request)
        {
            // The reverse entry has its own command and request type but shares the income reply
            // code.
            Command cmd = CommandManager.IncomeBondPutBackEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new IncomeBondPutBackEntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // This is the third method accepting IncomeEntrust. As a worked case, if the reply's
            // Command.Value equals the IncomeEntrust integer, isSucceed is true here exactly as it
            // would be in IncomeEntrust.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.IncomeEntrust;
            return Reply<IncomeBondPutBackEntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new IncomeBondPutBackEntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 收益凭证（债券逆回购）撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<IncomeBondPutBackWithdrawResponse>> IncomeBondPutBackWithdraw(IncomeBondPutBackWithdrawRequest request)
        {
            // The reverse cancellation is sent with CommandManager.IncomeBondPutBackWithdraw.
            Command cmd = CommandManager.IncomeBondPutBackWithdraw;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new IncomeBondPutBackWithdrawRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects RetractIncome, the third method to use this withdraw code.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.RetractIncome;
            return Reply<IncomeBondPutBackWithdrawResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new IncomeBondPutBackWithdrawResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 限制可交易证券查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtsecuLimitStockQryResponse>> QueryExtsecuLimitStock(ExtsecuLimitStockQryRequest request)
        {
            // The command property is QryExtsecuLimitStock, while the reply code checked below is
            // QueryExtsecuLimitStock.
            Command cmd = CommandManager.QryExtsecuLimitStock;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new ExtsecuLimitStockQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // The test compares integer values only, so the two differing names matter solely
            // through the numbers they carry.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryExtsecuLimitStock;
            return Reply<ExtsecuLimitStockQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new ExtsecuLimitStockQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 交易确认确认
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<InputConfirmResponse>> SecuCodeEnter(SecuCodeEnterRequest request)
        {
            // The method is SecuCodeEnter, but the command is CommandManager.InputConfirm and the
            // result is an InputConfirmResponse.
            Command cmd = CommandManager.InputConfirm;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new SecuCodeEnterRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // Success means an InputConfirm reply. The request type SecuCodeEnterRequest supplies
            // the payload.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.InputConfirm;
            return Reply<InputConfirmResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new InputConfirmResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 可买委托买入
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EnableBuyQryResponse>> QuerySecuMaxBuy(SecuMaxBuyQryRequest request)
        {
            // The query is sent with CommandManager.EnableBuyQryCf, and the result type is
            // EnableBuyQryResponse rather than a type named after SecuMaxBuy.
            Command cmd = CommandManager.EnableBuyQryCf;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new SecuMaxBuyQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects EnableBuyQryCf, paired by name with the command just sent.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.EnableBuyQryCf;
            return Reply<EnableBuyQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new EnableBuyQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 信用交易融资融券报文
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginEntrust(MarginEntrustRequest request)
        {
            // The margin entry uses CommandManager.MarginEntrust. Its reply code is the credit
            // code shared with the repayment and collateral calls below.
            Command cmd = CommandManager.MarginEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new MarginEntrustRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // CreditEntrust is accepted by four methods: MarginEntrust, MarginCashReturn,
            // MarginSecuReturn and MarginAssureCommit. All four return EntrustResponse.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.CreditEntrust;
            return Reply<EntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new EntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 信用交易融资融券撤单报文
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<WithdrawResponse>> MarginWithdraw(MarginWithdrawRequest request)
        {
            // The margin cancellation is sent with CommandManager.MarginWithdraw.
            Command cmd = CommandManager.MarginWithdraw;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new MarginWithdrawRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects CreditWithdraw, which no entry method accepts, and it returns the general
            // WithdrawResponse.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.CreditWithdraw;
            return Reply<WithdrawResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new WithdrawResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 信用交易交割单双向委托报文 - 还款委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginCashReturn(MarginCashReturnRequest request)
        {
            // The cash repayment goes out as its own command, yet its success test and response
            // type are those of MarginEntrust.
            Command cmd = CommandManager.MarginCashReturn;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new MarginCashReturnRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It succeeds on CreditEntrust, so a successful cash repayment and a successful margin
            // entry produce the same Reply shape.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.CreditEntrust;
            return Reply<EntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new EntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 信用交易交割单双向委托报文 - 还券委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginSecuReturn(MarginSecuReturnRequest request)
        {
            // The security repayment is sent with CommandManager.MarginSecuReturn and its own
            // payload type.
            Command cmd = CommandManager.MarginSecuReturn;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new MarginSecuReturnRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It shares the CreditEntrust test with the other credit entry calls.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.CreditEntrust;
            return Reply<EntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new EntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 担保品划转委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginAssureCommit(MarginAssureCommitRequest request)
        {
            // The collateral transfer is sent with CommandManager.MarginAssureCommit.
            Command cmd = CommandManager.MarginAssureCommit;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new MarginAssureCommitRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // This is the fourth method accepting CreditEntrust. Its result is a plain
            // EntrustResponse.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.CreditEntrust;
            return Reply<EntrustResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new EntrustResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 信用账户对应的一帐通资产查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CapitalQryResponse>> QueryMarginCapital(CapitalQryRequest request)
        {
            // This query takes the general CapitalQryRequest and returns CapitalQryResponse, but
            // it sends the margin-specific command QueryMarginCapital.
            Command cmd = CommandManager.QueryMarginCapital;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new CapitalQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects QueryMarginCapital, so the margin reply code decides success even though
            // the request and response types are the general ones.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryMarginCapital;
            return Reply<CapitalQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new CapitalQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 信用账户持仓查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<PositionQryResponse>> QueryMarginPosition(PositionQryRequest request)
        {
            // The same applies to positions: the general PositionQryRequest is sent with the
            // margin command QueryMarginPosition.
            Command cmd = CommandManager.QueryMarginPosition;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new PositionQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It succeeds only on a QueryMarginPosition reply.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryMarginPosition;
            return Reply<PositionQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new PositionQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        ///历史委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<MarginEntrustQryResponse>> QueryMarginEntrust(MarginEntrustQryRequest request)
        {
            // The summary says historical entrust query. The command and reply code are both
            // QueryMarginEntrust.
            Command cmd = CommandManager.QueryMarginEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new MarginEntrustQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // A reply carrying any other code, such as QueryMarginHisEntrust, counts as a failure
            // here.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryMarginEntrust;
            return Reply<MarginEntrustQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new MarginEntrustQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 历史成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<MarginDealQryResponse>> QueryMarginDeal(MarginDealQryRequest request)
        {
            // The deal query sends CommandManager.QueryMarginDeal with a MarginDealQryRequest
            // payload.
            Command cmd = CommandManager.QueryMarginDeal;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new MarginDealQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects QueryMarginDeal and passes the converted content to
            // MarginDealQryResponse.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryMarginDeal;
            return Reply<MarginDealQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new MarginDealQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 历史合同查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<MarginHisEntrustQryResponse>> QueryMarginHisEntrust(MarginHisEntrustQryRequest request)
        {
            // The summary calls this a historical contract query, while the command, the reply
            // code and the types all carry the QueryMarginHisEntrust name.
            Command cmd = CommandManager.QueryMarginHisEntrust;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new MarginHisEntrustQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It succeeds only on QueryMarginHisEntrust, kept distinct from QueryMarginEntrust.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryMarginHisEntrust;
            return Reply<MarginHisEntrustQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                return new MarginHisEntrustQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
        /// <summary>
        /// 全部账户资产查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CreditAssetQryResponse>> QueryCreditAsset(CreditAssetQryRequest request)
        {
            // The all-accounts asset query sends CommandManager.QueryCreditAsset.
            Command cmd = CommandManager.QueryCreditAsset;
            cmd.ServerPort = request.port;
            cmd.CustomData = request.CustomData;
            if (request.CustomData == null)
            {
                cmd.CustomData = request.CustomData = new CreditAssetQryRequest.CustomPacketData(request);
            }

            ICmdPacket packet = await SendCmdPacket(cmd);
            // It expects QueryCreditAsset. As in every method here, a null reply or any other code
            // yields false before GetNewReply is called.
            bool isSucceed = packet != null && (int)packet.Command.Value == (int)eMessageType.QueryCreditAsset;
            return Reply<CreditAssetQryResponse>.GetNewReply(isSucceed
            , () =>
            {
                // The converted FieldContent becomes CreditAssetQryResponse, and the packet keeps
                // the converted string.
                return new CreditAssetQryResponse(packet.FieldContent = packet.FieldContent.GetGbkStr());
            });
        }
    }

}
