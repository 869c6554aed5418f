namespace Bribebex.TradeApi
{
    using TORREBEX;
    using TORREBEX.Communication;
    using TORREBEX.Log;
    using Newtonsoft.Json;
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;

    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 策略商城菜单查询
        /// 362621
        /// </summary>
        public async Task<Reply<StratetgyMallMenuResponse>> QueryStrategyMallMenu(StratetgyMallMenuRequest request)
        {
            // The reply is created before the call, and the handlers fill it in. Whether the call
            // succeeds or fails, the same object is returned, with the error set on it when there
            // is a failure.
            Reply<StratetgyMallMenuResponse> reply = new Reply<StratetgyMallMenuResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_STRATEGY_MALL_MENU_QRY,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Field declarations and the AddValue calls below are matched by position.
                    // RequestPacker runs between them and may add its own fields or values, so the
                    // declaration order, the call order and the value order must stay aligned.
                    packer.AddField("uf_businness_name", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("unit_trust_contract", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("mark_nopresent", T2PackerFieldType.Integer, 16000000, 4);
                    packer.AddField("contract_note_num", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("accno", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("paytypeid", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("configxmlstr", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Varchar, 16000000, 4);
					// Declared as Varchar here, while the other functions declare
					// "uf_businness_name" and "asset_prop" as Char. Keep each function's types as
					// they stand, since the reply depends on what the counter expects for this
					// function number.
					packer.AddField("certi_type", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("fin_project_code", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("idsort", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("prono", T2PackerFieldType.Varchar, 16000000, 4);
                    // The list asked for (all, subscribed, collected, bought) and the kind of
                    // strategy, under the request's own member names.
                    packer.AddField("QueryFlag", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("MarkStrategyType", T2PackerFieldType.Char, 16000000, 4);
                    RequestPacker(packer, request);

                    // The fourteen values line up with the fourteen declared fields in order, for
                    // example OpEntrustWay with "uf_businness_name" and AssetProp with
                    // "asset_prop". Inserting or removing one shifts every value after it.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.QueryFlag);
                    packer.AddValue(request.MarkStrategyType);
                },
                UnPackerHandler = unpacker =>
                {
                    // The reply field name depends on the counter mode: "config_xml_str" in XC
                    // mode, "config_xm_str" otherwise. Both fall back to an empty string when the
                    // field is absent, so StrConfig is never null from this path.
                    reply.Response.StrConfig = UfxCallback.IsXCMode ? unpacker.GetStr("config_xml_str", "") : unpacker.GetStr("config_xm_str", "");
                    // One mall strategy a row, under the names of the response's members.
                    while (!unpacker.IsEOF)
                    {
                        reply.Result.Add(new StratetgyMallMenuResponse
                        {
                            StrategyID = unpacker.GetStr("StrategyID"),
                            StrategyName = unpacker.GetStr("StrategyName"),
                            StrategyStatus = unpacker.GetStr("StrategyStatus"),
                            StrategyPayFlag = unpacker.GetStr("StrategyPayFlag"),
                            MarkStrategyType = unpacker.GetChar("MarkStrategyType")
                        });
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>  reply.SetError(ex.Message)
            }.Call();
            // Exceptions are routed to ExceptionHandler, which stores the message on the reply.
            // Callers must check the reply for an error instead of expecting a throw.
            return reply;
        }
        
        /// <summary>
        /// 用户信息查询
        /// 362647
        /// </summary>
        public async Task<Reply<UserInfoQryResponse>> QueryUserInfo(UserInfoQryRequest request)
        {
            Reply<UserInfoQryResponse> reply = new Reply<UserInfoQryResponse>();
            var f = new UfxFunction(SysNodeId);
            f.FunctionNo = PTradeFunctionKey.FUNC_USER_INFO_QRY;
            // In T3 mode only the ESB handler is set and the request goes as a JSON body.
            // Otherwise only the packer handler is set. The two paths carry different data: the
            // JSON sends just the fund account and asset property, and none of the credentials or
            // client identity fields.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                f.ESBHandler = esbmsg =>
                {
                    StringBuilder sb = new StringBuilder();
                    using (JsonWriter writer = new JsonTextWriter(new StringWriter(sb)))
                    {
                        writer.WriteStartObject();
                        // The JSON keys are Chinese labels, not the packer field names. The
                        // receiving service matches on these exact strings.
                        writer.WritePropertyName("资金账号");
                        writer.WriteValue(request.FundAccount);
                        writer.WritePropertyName("资产属性");
                        writer.WriteValue(request.AssetProp);
                        writer.WriteEndObject();
                    }
                    // The body is encoded as UTF-8 so that the non-ASCII keys arrive intact.
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(sb.ToString());
                    // Item 23 holds three strings at indexes 0 to 2. The same values are written
                    // by QueryParttionIdAsync, so a change to this routing should be applied in
                    // both places.
                    esbmsg.GetItem(23).SetString("0-T3-QMT", 0);
                    esbmsg.GetItem(23).SetString("PTRADE_QUERY", 1);
                    esbmsg.GetItem(23).SetString("PTRADE_QUERY", 2);
                };
            }
            else
            {
                f.PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("uf_businness_name", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("unit_trust_contract", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("mark_nopresent", T2PackerFieldType.Integer, 16000000, 4);
                    packer.AddField("contract_note_num", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("accno", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("paytypeid", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("configxmlstr", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("certi_type", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("fin_project_code", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("idsort", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("prono", T2PackerFieldType.Varchar, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                };
            }
            
            f.UnPackerHandler = unpacker =>
            {
                // The two modes read different reply fields, "XMLDATA" in XC mode and
                // "WTFF_config_StrConfig" otherwise. This handler is set for both the T3 and the
                // packer paths, so both branches depend on these field names.
                reply.Response.StrConfig = UfxCallback.IsXCMode ? unpacker.GetStr("XMLDATA", "") : unpacker.GetStr("WTFF_config_StrConfig", "");
            };
            
            f.ExceptionHandler = ex => reply.SetError(ex.Message);
            await f.Call();
            return reply;
        }
        
        /// <summary>
        /// 策略订阅
        /// 362653
        /// </summary>
        public async Task<Reply<StratetgySubscribeResponse>> StratetgySubscribe(StratetgySubscribeRequest request)
        {
            Reply<StratetgySubscribeResponse> reply = new Reply<StratetgySubscribeResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_STRATEGY_SUBSCRIBE,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("uf_businness_name", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("unit_trust_contract", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("mark_nopresent", T2PackerFieldType.Integer, 16000000, 4);
                    packer.AddField("contract_note_num", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("accno", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("paytypeid", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("configxmlstr", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("certi_type", T2PackerFieldType.Varchar, 16000000, 4);
                    // Only nine fields are declared here, with no "fin_project_code", "idsort" or
                    // "prono", and nine values follow. Status and MarkStrategyId fill the last two
                    // positions.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // Status and MarkStrategyId land in the "certi_type" and "asset_prop"
                    // positions only because of their order in the list. Keep them in this order.
                    packer.AddValue(request.Status);
                    packer.AddValue(request.MarkStrategyId);
                },
                UnPackerHandler = CachedHandlers.Instance.SkipResponseF,
                ExceptionHandler = ex =>  reply.SetError(ex.Message)
            }.Call();
            return reply;
        }
        
        /// <summary>
        /// 策略关注更新
        /// 362654
        /// </summary>
        public async Task<Reply<StratetgyFavoriteResponse>> StratetgyFavorite(StratetgyFavoriteRequest request)
        {
            Reply<StratetgyFavoriteResponse> reply = new Reply<StratetgyFavoriteResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_STRATEGY_FAVORITE,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("uf_businness_name", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("unit_trust_contract", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("mark_nopresent", T2PackerFieldType.Integer, 16000000, 4);
                    packer.AddField("contract_note_num", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("accno", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("paytypeid", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("configxmlstr", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("certi_type", T2PackerFieldType.Varchar, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.Status);
                    packer.AddValue(request.MarkStrategyId);
                },
                UnPackerHandler = CachedHandlers.Instance.SkipResponseF,
                ExceptionHandler = ex =>  reply.SetError(ex.Message)
            }.Call();
            return reply;
        }
        
        /// <summary>
        /// 查询分区号
        /// 362619
        /// </summary>
        public async Task<Reply<QueryParttionIdResponse>> QueryParttionIdAsync(QueryParttionIdRequest request)
        {
            Reply<QueryParttionIdResponse> reply = new Reply<QueryParttionIdResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362619,
                ESBHandler = esbmsg =>
                {
                    StringBuilder sb = new StringBuilder();
                    using (JsonWriter writer = new JsonTextWriter(new StringWriter(sb)))
                    {
                        writer.WriteStartObject();
                        writer.WritePropertyName("资金账号");
                        writer.WriteValue(request.FundAccount);
                        writer.WritePropertyName("资产属性");
                        writer.WriteValue(request.AssetProp);
                        writer.WriteEndObject();
                    }
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(sb.ToString());
                    esbmsg.GetItem(23).SetString("0-T3-QMT", 0);
                    esbmsg.GetItem(23).SetString("PTRADE_QUERY", 1);
                    esbmsg.GetItem(23).SetString("PTRADE_QUERY", 2);
                },
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("uf_businness_name", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("unit_trust_contract", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("mark_nopresent", T2PackerFieldType.Integer, 16000000, 4);
                    packer.AddField("contract_note_num", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("accno", T2PackerFieldType.Varchar, 16000000, 4);
                    // Here "asset_prop" is declared sixth, earlier than in the other functions,
                    // and AssetProp is added sixth below to match. Copying a field list from
                    // another function would misplace it.
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("paytypeid", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("configxmlstr", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("certi_type", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("fin_project_code", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("idsort", T2PackerFieldType.Varchar, 16000000, 4);
                    packer.AddField("prono", T2PackerFieldType.Varchar, 16000000, 4);
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads the partition number from the "XMLDATA" field. When the field is
                    // absent the value defaults to 1, so a missing reply field cannot be told
                    // apart from partition 1.
                    reply.Response.ParttionId =  unpacker.GetInt("XMLDATA",1);
                },
                ExceptionHandler = ex =>
                {
                    // UfxException carries a code, and it is passed through to the reply so
                    // callers can branch on it. Any other exception yields a message only.
                    if (ex is UfxException dex )
                    {
                        reply.SetError(dex.ExceptionCode, dex.Message);
                    }
                    else
                        reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
    }
}
