/*
 * Pages through delivery-order records with repeated UFX calls, collecting each returned row into
 * one reply of DeliveryOrderQryResponse items. It follows the same pattern as the historical-deal
 * query. A relogin check runs before any call. A position-string cursor is taken from the last row
 * of each page and sent on the next. Paging ends when is_last is not '1', a page is empty, the
 * cursor is empty, or an exception is raised.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// Returns a single reply whose Result gathers the rows of every page read, in arrival
        /// order.
        /// </summary>
        public async Task<Reply<DeliveryOrderQryResponse>> QryDeliveryOrderEx(DeliveryOrderQryRequest request)
        {
            // When ReloginRequired is set, nothing is sent; a fresh reply passes through
            // ReplyWithError and is returned immediately.
            if (ReloginRequired)
            {
                var replyLocal = new Reply<DeliveryOrderQryResponse>();
                ReplyWithError(replyLocal);
                return replyLocal;
            }
            // Seeding count with QueryRequestNum lets the first pass run only when that value is
            // at least 1; otherwise the reply is returned without a call.
            var count = request.QueryRequestNum;
            var positionStr = "";
            var reply = new Reply<DeliveryOrderQryResponse>();
            var pageFlag = '1';
            // Example: QueryRequestNum 20, first page 20 rows with is_last '1' and a non-empty
            // cursor gives another round; a page with 5 rows and is_last '0' ends the loop after
            // those rows are added.
            while (pageFlag == '1' && count >= 1 && reply.HasError == false)
            {
                // Reset per call and incremented per row, so an empty page leaves count at 0 and
                // ends paging.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362907,
                    PackerHandler = packer =>
                    {
                        // Seventeen fields are declared and seventeen values follow RequestPacker,
                        // matched by position. By that order, DeliverType fills the Char slot
                        // named position_str and the cursor fills the String slot named
                        // position_str right after it.
                        HeaderPacker(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("start_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("end_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ipaddress", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_macaddress", T2PackerFieldType.String, 16000000, 4);

                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.DeliverType);
                        // The cursor from the previous page, empty on the first call, while
                        // request_num repeats QueryRequestNum on every page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each row overwrites pageFlag and positionStr, so the last row of the
                        // page governs the next round.
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("is_last", '1');
                            // Several columns feed more than one property: entrust_amount feeds
                            // MacType, CustIoprop, CertProvenance, Address and DelFlag; serial_no
                            // feeds CustId, StkId and OpBranchNo; position_str feeds PositionStr
                            // and DelName; op_entrust_way and branch_no each feed two.
                            var rep = new DeliveryOrderQryResponse
                            {
                                OpEntrustWay = unpacker.GetStr("op_entrust_way"),
                                OpStation = unpacker.GetStr("op_station"),
                                ChannelId = unpacker.GetStr("branch_no"),
                                Uid = unpacker.GetStr("client_id"),
                                MacId = unpacker.GetStr("fund_account"),
                                AssetProp = unpacker.GetStr("asset_prop"),
                                FunctionChoose = unpacker.GetStr("op_entrust_way"),
                                MacType = unpacker.GetStr("entrust_amount"),
                                PositionStr = unpacker.GetStr("position_str"),
                                ClientGuid = unpacker.GetStr("client_guid"),
                                ClientInfo = unpacker.GetStr("client_info"),
                                ClientIP = unpacker.GetStr("client_ipaddress"),
                                ClientMAC = unpacker.GetStr("client_macaddress"),
                                CustEnterDate = unpacker.GetInt("hold_amount", 0),
                                CustProvenance = unpacker.GetStr("op_branch_no"),
                                PostDate = unpacker.GetInt("cust_name", 0),
                                CustName = unpacker.GetStr("branch_no"),
                                CustIoprop = unpacker.GetStr("entrust_amount"),
                                DelName = unpacker.GetStr("position_str"),
                                CustIdKind = unpacker.GetStr("fund_share_type"),
                                CustId = unpacker.GetStr("serial_no"),
                                StkId = unpacker.GetInt("serial_no", 0),
                                CertProvenance = unpacker.GetStr("entrust_amount"),
                                EntrustDate = unpacker.GetInt("dpnd_flag", 0),
                                EntrustBs = unpacker.GetChar("repeal_batch_no", '1'),
                                EntrustPrice = unpacker.GetDouble("substitute_frozen_amount", 0),
                                EntrustAmount = unpacker.GetInt("sub_entrust_bs", 0),
                                DealDate = unpacker.GetInt("cert_type", 0),
                                Phone = unpacker.GetStr("create_date"),
                                Address = unpacker.GetStr("entrust_amount"),
                                DistributeInfo = unpacker.GetStr("money_type"),
                                DelFlag = unpacker.GetStr("entrust_amount"),
                                OpBranchNo = unpacker.GetInt("serial_no", 0),
                                DelDate = unpacker.GetInt("post_balance", 0),
                                OpSite = unpacker.GetStr("op_itg_no"),
                                CostPrice = unpacker.GetDouble("tx_price", 0),
                                CurTime = unpacker.GetInt("term_num", 0)
                            };
                            // This row's PositionStr becomes the cursor for the next call.
                            positionStr = rep.PositionStr;
                            reply.Result.Add(rep);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Records the error on the shared reply, which the loop condition checks
                        // through HasError, and passes the message to DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // An empty cursor ends paging regardless of pageFlag and count.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Returns the accumulated rows together with any error recorded during the calls.
            return reply;
        }
    }
}
