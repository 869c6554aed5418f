using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换api
    /// </summary>
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// 通讯handle
        /// </summary>
        IT2DataHandler dataHandler = null;

        /// <summary>
        /// 股东账户信息
        /// </summary>
        private System.Collections.Generic.List<StockAccountQryResponse> stockAccounts = null;

        /// <summary>
        /// 客户名称
        /// </summary>
        private string clientDisplayName = null;

        /// <summary>
        /// 节点id
        /// </summary>
        private int _nodeId = 0;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SwapApi()
        {
            // The default constructor uses the shared T2 handler from UcfContext, so all instances
            // built this way share one link.
            dataHandler = UcfContext.T2;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SwapApi(IT2DataHandler t2)
        {
            // The handler passed in is used for every call and is never replaced.
            dataHandler = t2;
        }

        /// <summary>
        /// 交易API类型
        /// </summary>
        public ApiType ApiType
        {
            get
            {
                // This is always Swap for this class.
                return ApiType.Swap;
            }
        }

        /// <summary>
        /// 股东账户信息
        /// </summary>
        public System.Collections.Generic.List<StockAccountQryResponse> StockAccountInfos
        {
            get { return stockAccounts; }
            // The value is stored as given, with no copy and no null check.
            set { stockAccounts = value; }
        }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string ClientName
        {
            get { return clientDisplayName; }
            set { clientDisplayName = value; }
        }

        /// <summary>
        /// 节点id
        /// </summary>
        public int SysNodeId
        {
            get { return _nodeId; }
            // The value is only stored here, and no method in this class reads it.
            set { _nodeId = value; }
        }

        /// <summary>
        /// 获取订阅器
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MC2Subscriber GetSubscriber(string name)
        {
            // Every subscriber is created with the same fixed numeric settings, so any change
            // affects all callers of this method.
            return dataHandler.GetSubscriber(name, 30000, 256, 512);
        }

        #region 系统功能
        /// <summary>
        /// 心跳查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapHeartBeatResponse>> SwapHeartBeat(SwapHeartBeatRequest request)
        {
            // The blocking request and reply runs on a pool thread so the caller's thread is not
            // held while waiting for the reply.
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("clitype", request.Clitype);
                packer.EndPack();
                // Every call follows the same order: get the packer, BeginPack, add fields,
                // EndPack, call the function number, read the reply, release the unpacker, then
                // build the Reply. Reading the unpacker after release, or calling before EndPack,
                // breaks this order.
                IT2UnPacker unpacker = UfxFunction.Call(dataHandler, 730215);
                var response = new SwapHeartBeatResponse();
                // Fields are copied only when the reply carries data. Otherwise the response keeps
                // its default values while the Reply still reports the status.
                if (!unpacker.IsEmpty)
                {
                    response.HisDate = unpacker.GetInt("hisdate");
                    response.ManageNetName = unpacker.GetStr("vc_net_name");
                    response.KfNetId = unpacker.GetInt("n_kf_netid");
                }
                dataHandler.ReleaseT2UnPacker(unpacker);
                // The reply status is taken from the unpacker after it has been released. This
                // relies on GetReplyInfo still reading from the released object.
                return new Reply<SwapHeartBeatResponse>(CommonField.GetReplyInfo(unpacker), response);
            });
        }
        #endregion

        #region 账户管理
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapLoginResponse>> SwapLogin(SwapLoginRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("userid", request.Userid);
                packer.AddField("passwordtype", request.Passwordtype);
                packer.AddField("password", request.Password);
                packer.AddField("agentflag", request.Agentflag);
                packer.AddField("server_type", request.Servetype);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730216);

                SwapLoginResponse response = new SwapLoginResponse();
                if (!unPacker.IsEmpty)
                {
                    // Only the user id is read from the login reply, and it stays at its default
                    // when the reply is empty.
                    response.Userid = unPacker.GetInt("userid");
                }
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapLoginResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapLogoutResponse>> SwapLogout(SwapLogoutRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("passwordtype", request.Passwordtype);
                packer.AddField("password", request.Password);
                packer.AddField("server_type", request.Servetype);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730217);
                // The logout reply is not read, so only its status is returned.
                SwapLogoutResponse response = new SwapLogoutResponse();
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapLogoutResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 密码修改
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapPwdModResponse>> SwapPwdMod(SwapPwdModRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("eoptype", request.Eoptype);
                packer.AddField("passwordtype", request.Passwordtype);
                packer.AddField("oldpassword", request.Oldpassword);
                packer.AddField("newpassword", request.Newpassword);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730218);
                // No reply fields are read, so the caller learns only whether the password change
                // succeeded.
                SwapPwdModResponse response = new SwapPwdModResponse();
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapPwdModResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }
        #endregion

        #region 契约/互换合约
        /// <summary>
        /// 契约查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapContractQryResponse>> QuerySwapContract(SwapContractQryRequest request)
        {
            return await Task.Run(() =>
            {
                // This is the only request here that adds no "sessionflag" field.
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730231);
                // No reply fields are read, so the response carries only the status wrapped in the
                // Reply.
                SwapContractQryResponse response = new SwapContractQryResponse();
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapContractQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 子契约查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapSubContractTypeQryResponse>> QuerySwapSubContractType(SwapSubContractTypeQryRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                // The server type is sent as its string form, while the login and logout requests
                // pass the value unchanged.
                packer.AddField("server_type", request.Servetype.ToString());
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730099);
                SwapSubContractTypeQryResponse response = new SwapSubContractTypeQryResponse();
                if (!unPacker.IsEmpty)
                {
                    // Only the contract id is taken from the reply, and it is read only when the
                    // reply carries data.
                    response.ContractId = unPacker.GetStr("vc_contract_id");
                }
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapSubContractTypeQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }
        #endregion

        #region 交易信息
        /// <summary>
        /// 合约相关信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapContractRelaInfoResponse>> QuerySwapContractRelaInfo(SwapContractRelaInfoRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("server_type", request.Servetype.ToString());
                packer.AddField("vc_contract_id", request.ContractId);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730192);
                // The reply fields are not read, so the response carries only the status.
                SwapContractRelaInfoResponse response = new SwapContractRelaInfoResponse();
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapContractRelaInfoResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 持仓查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapPositionQryResponse>> QuerySwapPosition(SwapPositionQryRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("fund_account", request.FundAccount);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730224);
                SwapPositionQryResponse response = new SwapPositionQryResponse();
                if (!unPacker.IsEmpty)
                {
                    response.ExchangeType = unPacker.GetStr("vc_exchange_type");
                    response.ClientId = unPacker.GetStr("vc_client_id");
                    response.AssetType = unPacker.GetChar("c_asset_type");
                    response.QuoteNo = unPacker.GetStr("vc_quote_no");
                    response.SecurityCode = unPacker.GetStr("vc_security_code");
                    response.SecurityName = unPacker.GetStr("vc_security_name");
                    // The hold amount, cost balance and market value are each read twice: once as
                    // int, and once as double with a default of 0, for the ...Double properties.
                    response.HoldAmount = unPacker.GetInt("n_hold_amount");
                    response.CostBalance = unPacker.GetInt("n_cost_balance");
                    response.CostPrice = unPacker.GetDouble("n_cost_price");
                    response.MktVal = unPacker.GetInt("n_mkt_val");
                    response.RepoOrderId = unPacker.GetInt("n_repo_order_id");
                    response.MoneyType = unPacker.GetChar("c_money_type");
                    response.SecuId = unPacker.GetStr("vc_secu_id");
                    response.MarketId = unPacker.GetStr("vc_market_id");
                    response.ExchangeTypeView = unPacker.GetStr("vc_exchange_type_view");
                    response.AssetTypeView = unPacker.GetStr("vc_asset_type_view");
                    // The double reads give 0 when the field is absent.
                    response.HoldAmountDouble = unPacker.GetDouble("n_hold_amount", 0d);
                    response.CostBalanceDouble = unPacker.GetDouble("n_cost_balance", 0d);
                    response.MktValDouble = unPacker.GetDouble("n_mkt_val", 0d);
                }
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapPositionQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapEntrustQryResponse>> QuerySwapEntrust(SwapEntrustQryRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                // "operway" is added twice, so the packed request carries that field two times.
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("n_entrust_date", request.EntrustDate);
                packer.AddField("n_order_id", request.OrderId);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730196);
                // The record is filled without an IsEmpty check, so an empty reply still yields a
                // non-null response whose fields hold whatever the unpacker returns for absent
                // names. The fields are read before ReleaseT2UnPacker, because the unpacker must
                // not be used after it is released.
                var response = new SwapEntrustQryResponse()
                {
                    FundAccount = unPacker.GetStr("fund_account"),
                     ContractId = unPacker.GetStr("vc_contract_id"),
                     EntrustDate = unPacker.GetInt("n_entrust_date"),
                     EntrustTime = unPacker.GetInt("n_entrust_time"),
                     OrderId = unPacker.GetStr("vc_order_id"),
                     OrderSide = unPacker.GetInt("n_order_side"),
                     OrderType = unPacker.GetInt("n_order_type"),
                     ExchangeType = unPacker.GetStr("vc_exchange_type"),
                     AssetType = unPacker.GetChar("c_asset_type"),
                     OrderStatus = unPacker.GetChar("c_order_status"),
                     SecurityCode = unPacker.GetStr("vc_security_code"),
                     EntrustAmount = unPacker.GetInt("n_entrust_amount"),
                     EntrustPrice = unPacker.GetDouble("n_entrust_price"),
                     WithdrawAmount = unPacker.GetInt("n_withdraw_amount"),
                     BusinessAmount = unPacker.GetInt("n_business_amount"),
                     BusinessPrice = unPacker.GetDouble("n_business_price"),
                     BusinessBalance = unPacker.GetDouble("n_business_balance"),
                     CancelFlag = unPacker.GetChar("c_cancel_flag"),
                     CancelInfo = unPacker.GetStr("c_cancel_info"),
                     PositionStr = unPacker.GetStr("c_position_str"),
                     AlgoParam = unPacker.GetStr("vc_algo_param").Trim(),
                     TouchMode = unPacker.GetChar("c_touch_mode"),
                     Remark = unPacker.GetStr("vc_remark"),
                     QuoteNo = unPacker.GetStr("vc_quote_no"),
                     ClientId = unPacker.GetStr("vc_client_id"),
                     MoneyType = unPacker.GetChar("c_money_type"),
                     EntrustReference = unPacker.GetStr("vc_quote_no"),
                     SecurityName = unPacker.GetStr("vc_security_name"),
                     ProductName = unPacker.GetStr("vc_product_name"),
                     ClientName = unPacker.GetStr("vc_client_name"),
                     EntrustAmountDouble = unPacker.GetDouble("n_entrust_amount",0d),
                     WithdrawAmountDouble = unPacker.GetDouble("n_withdraw_amount",0d),
                     BusinessAmountDouble = unPacker.GetDouble("n_business_amount",0d),
                     BatchNo = unPacker.GetStr("vc_batch_no"),
                     CompoFlag = unPacker.GetStr("vc_compo_flag"),
                     AlgoParamText = BuildAlgoParamText(unPacker.GetStr("vc_algo_param"))
               };
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapEntrustQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// Turns the order's JSON algorithm parameters into one readable line: the strategy first,
        /// then only the optional fields whose key name appears in the raw JSON text. Null or empty
        /// input gives an empty string, and malformed JSON makes the deserializer throw, which ends
        /// the calling query or push parse.
        /// </summary>
        private string BuildAlgoParamText(string jsonAlgoParam)
        {
            StringBuilder strAlgoParam = new StringBuilder();
            if (!string.IsNullOrEmpty(jsonAlgoParam))
            {
                var algoParam = JsonConvert.DeserializeObject<SwapAlgoParamInfo>(jsonAlgoParam);
                strAlgoParam.Append($"算法类型：{algoParam.Strategy}");
                // The key test is a plain substring match on the raw JSON, not a parse check, so
                // any other key or value that contains "StartTime" also passes it. The empty-value
                // test keeps a present but blank start time out of the text.
                if (jsonAlgoParam.Contains("StartTime") && !string.IsNullOrEmpty(algoParam.StartTime))
                {
                    strAlgoParam.Append($"，开始时间：{algoParam.StartTime}");
                }

                if (jsonAlgoParam.Contains("EndTime") && !string.IsNullOrEmpty(algoParam.EndTime))
                {
                    strAlgoParam.Append($"，结束时间：{algoParam.EndTime}");
                }

                // Numeric fields are shown whenever their key name appears, even when the value is
                // zero, because unlike the two time fields they have no empty-value test.
                if (jsonAlgoParam.Contains("TradeRatio"))
                {
                    strAlgoParam.Append($"，交易比例：{algoParam.TradeRatio}");
                }

                if (jsonAlgoParam.Contains("DisplayAmount"))
                {
                    strAlgoParam.Append($"，显示量：{algoParam.DisplayAmount}");
                }

                if (jsonAlgoParam.Contains("MaxVol"))
                {
                    strAlgoParam.Append($"，最大量：{algoParam.MaxVol}");
                }
            }
            return strAlgoParam.ToString();
        }

        /// <summary>
        /// 成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapDealQryResponse>> QuerySwapDeal(SwapDealQryRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("n_entrust_date", request.EntrustDate);
                packer.AddField("n_order_id", request.OrderId);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730198);
                // The record is always built, even from an empty reply. Amounts and balances are
                // read both as int and as double, and the double copies default to 0.
                SwapDealQryResponse response = new SwapDealQryResponse()
                {
                    FundAccount = unPacker.GetStr("fund_account"),
                    ContractId = unPacker.GetStr("vc_contract_id"),
                    BusinessDate = unPacker.GetInt("n_business_date"),
                    BusinessTime = unPacker.GetInt("n_business_time"),
                    OrderId = unPacker.GetStr("vc_order_id"),
                    OrderSide = unPacker.GetInt("n_order_side"),
                    AssetType = unPacker.GetChar("c_asset_type"),
                    ExchangeType = unPacker.GetStr("vc_exchange_type"),
                    SecurityCode = unPacker.GetStr("vc_security_code"),
                    BusinessAmount = unPacker.GetInt("n_business_amount"),
                    BusinessPrice = unPacker.GetDouble("n_business_price"),
                    BusinessCode = unPacker.GetStr("vc_business_code"),
                    PositionStr = unPacker.GetStr("c_position_str"),
                    TouchMode = unPacker.GetChar("c_touch_mode"),
                    ClientId = unPacker.GetStr("vc_client_id"),
                    MoneyType = unPacker.GetChar("c_money_type"),
                    BusinessReference = unPacker.GetStr("vc_quote_no"),
                    SecurityName = unPacker.GetStr("vc_security_name"),
                    ProductName = unPacker.GetStr("vc_product_name"),
                    ClientName = unPacker.GetStr("vc_client_name"),
                    OrderBalance = unPacker.GetInt("n_order_balance"),
                    StandardBalance = unPacker.GetInt("n_standard_balance"),
                    Balance = unPacker.GetInt("n_balance"),
                    BusinessAmountDouble = unPacker.GetDouble("n_business_amount", 0),
                    BatchNo = unPacker.GetStr("vc_batch_no"),
                    OrderBalanceDouble = unPacker.GetDouble("n_order_balance", 0d),
                    StandardBalanceDouble = unPacker.GetDouble("n_standard_balance", 0d),
                    BalanceDouble = unPacker.GetDouble("n_balance", 0d)
                };
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapDealQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }
        #endregion

        #region 交易委托

        /// <summary>
        /// 互换委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapSecuEntrustResponse>> SwapSecuEntrust(SwapSecuEntrustRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("passwordtype", request.Passwordtype);
                packer.AddField("password", request.Password);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("vc_contract_id", request.ContractId);
                packer.AddField("n_entrust_amount", request.EntrustAmount);
                packer.AddField("vc_security_code", request.SecurityCode);
                packer.AddField("n_entrust_price", request.EntrustPrice);
                packer.AddField("n_order_side", request.OrderSide);
                packer.AddField("vc_security_name", request.SecurityName);
                packer.AddField("vc_branch_no", request.BranchNo);
                packer.AddField("c_touch_mode", request.TouchMode);
                // The algorithm parameters are sent as the caller's JSON string unchanged. The
                // same JSON comes back in the "vc_algo_param" field that BuildAlgoParamText reads.
                packer.AddField("vc_algo_param", request.AlgoParam); //算法参数（json）
                packer.AddField("vc_remark", request.Remark);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730199);

                var response = new SwapSecuEntrustResponse();
                if (!unPacker.IsEmpty)
                {
                    response.ContractId = unPacker.GetStr("vc_contract_id");       //合约id
                    // The order id is read as int here, while the order queries read it as a
                    // string from "vc_order_id".
                    response.OrderId = unPacker.GetInt("n_order_id");              //委托编号
                    response.QuoteNo = unPacker.GetStr("vc_quote_no");             //劲投报价合同号
                    response.OrderGroupId = unPacker.GetInt("n_order_group_id");    //报价群id
                    response.EntrustReference = unPacker.GetStr("vc_entrust_reference");    //用户厂商合同号
                }

                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapSecuEntrustResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 互换改单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapUpdateEntrustResponse>> SwapUpdateEntrust(SwapUpdateEntrustRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("passwordtype", request.Passwordtype);
                packer.AddField("password", request.Password);
                packer.AddField("n_entrust_date", request.EntrustDate);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("n_order_id", request.OrderId);
                // The amend sends the new amount and price for the order named by date, fund
                // account and order id.
                packer.AddField("n_entrust_amount", request.EntrustAmount);
                packer.AddField("n_entrust_price", request.EntrustPrice);
                packer.AddField("vc_branch_no", request.BranchNo);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730200);

                var response = new SwapUpdateEntrustResponse();
                if (!unPacker.IsEmpty)
                {
                    response.ContractId = unPacker.GetStr("vc_contract_id");       //合约id
                    response.OrderId = unPacker.GetInt("n_order_id");              //委托编号
                    response.QuoteNo = unPacker.GetStr("vc_quote_no");             //劲投报价合同号
                }

                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapUpdateEntrustResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 互换拆单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapSplitEntrustResponse>> SwapSplitEntrust(SwapSplitEntrustRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("passwordtype", request.Passwordtype);
                packer.AddField("password", request.Password);
                packer.AddField("n_entrust_date", request.EntrustDate);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("n_order_id", request.OrderId);
                // The split amount is sent for the order named by date, fund account and order id.
                packer.AddField("n_split_amount", request.SplitAmount);
                packer.AddField("vc_branch_no", request.BranchNo);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730201);

                var response = new SwapSplitEntrustResponse();
                if (!unPacker.IsEmpty)
                {
                    response.ContractId = unPacker.GetStr("vc_contract_id");       //合约id
                    response.OrderId = unPacker.GetInt("n_order_id");              //委托编号
                    response.QuoteNo = unPacker.GetStr("vc_quote_no");             //劲投报价合同号
                }

                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapSplitEntrustResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 互换撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapSecuWithdrawResponse>> SwapSecuWithdraw(SwapSecuWithdrawRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("passwordtype", request.Passwordtype);
                packer.AddField("password", request.Password);
                packer.AddField("n_entrust_date", request.EntrustDate);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("n_order_id", request.OrderId);
                packer.AddField("vc_branch_no", request.BranchNo);
                packer.EndPack();
                // This uses the same function number as SwapSplitEntrust, and only the reply
                // status is returned.
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730201);

                // The cancel reply is not parsed, so only the status is returned.
                var response = new SwapSecuWithdrawResponse();               

                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapSecuWithdrawResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// Sends the cancel without waiting for the reply and returns the integer result of
        /// CallAsync. The reply is matched later by requestId, and unlike the other requests this
        /// one adds no sessionflag field.
        /// </summary>
        public int SwapSecuWithdrawAsync(SwapSecuWithdrawRequest request, int requestId)
        {
            return new UfxFunction(dataHandler)
            {
                FunctionNo = 363018,
                PackerHandler = t2 =>
                {
                    t2.AddField("operway", request.Operway);
                    t2.AddField("operid", request.Operid);
                    t2.AddField("opersite", request.Opersite);
                    t2.AddField("passwordtype", request.Passwordtype);
                    t2.AddField("password", request.Password);
                    t2.AddField("n_entrust_date", request.EntrustDate);
                    t2.AddField("fund_account", request.FundAccount);
                    t2.AddField("n_order_id", request.OrderId);
                    t2.AddField("vc_branch_no", request.BranchNo);
                }
            }.CallAsync(requestId, null);
        }

        /// <summary>
        /// 互换委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapEntrustQryResponse>> QueryPTradeSwapEntrust(SwapEntrustQryRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                // "operway" is added twice, so the packed request carries that field two times.
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("n_entrust_date", request.EntrustDate);
                packer.AddField("n_order_id", request.OrderId);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730184);
                SwapEntrustQryResponse response = null;
                if (!unPacker.IsEmpty)
                {
                    // This reply is parsed with fallback field names and defaults, the same as the
                    // push parser, and the response stays null when the reply is empty.
                    // QuerySwapEntrust instead always builds a record.
                    response = new SwapEntrustQryResponse()
                    {
                        FundAccount = unPacker.GetStr("fund_account", ""),
                        ContractId = unPacker.GetStr("vc_contract_id", unPacker.GetStr("c_heyue_id", "")),
                        EntrustDate = unPacker.GetInt("n_entrust_date", unPacker.GetInt("n_date", 0)),
                        EntrustTime = unPacker.GetInt("n_entrust_time", unPacker.GetInt("n_time", 0)),
                        OrderId = unPacker.GetStr("vc_order_id", unPacker.GetStr("vc_contract_id", "")),
                        OrderSide = unPacker.GetInt("n_order_side", unPacker.GetInt("n_order_action", 0)),
                        OrderType = unPacker.GetInt("n_order_type", unPacker.GetInt("n_entrust_offset", 0)),
                        ExchangeType = unPacker.GetStr("vc_exchange_type", ""),
                        AssetType = unPacker.GetChar("c_asset_type", ' '),
                        OrderStatus = unPacker.GetChar("c_order_status", unPacker.GetChar("c_heyue_status", '0')),
                        SecurityCode = unPacker.GetStr("vc_security_code", unPacker.GetStr("c_markettype", "")),
                        EntrustAmount = unPacker.GetInt("n_entrust_amount", 0),
                        EntrustPrice = unPacker.GetDouble("n_entrust_price", 0d),
                        WithdrawAmount = unPacker.GetInt("n_withdraw_amount", 0),
                        BusinessAmount = unPacker.GetInt("n_business_amount", 0),
                        BusinessPrice = unPacker.GetDouble("n_business_price", 0d),
                        BusinessBalance = unPacker.GetDouble("n_business_balance", 0d),
                        CancelFlag = unPacker.GetChar("c_cancel_flag", ' '),
                        CancelInfo = unPacker.GetStr("c_cancel_info", ""),
                        PositionStr = unPacker.GetStr("c_position_str", ""),
                        AlgoParam = unPacker.GetStr("vc_algo_param", "").Trim(),
                        TouchMode = unPacker.GetChar("c_touch_mode", ' '),
                        Remark = unPacker.GetStr("vc_remark", ""),
                        QuoteNo = unPacker.GetStr("vc_quote_no", ""),
                        ClientId = unPacker.GetStr("vc_client_id", ""),
                        MoneyType = unPacker.GetChar("c_money_type"),
                        EntrustReference = unPacker.GetStr("vc_entrust_reference", ""),
                        SecurityName = unPacker.GetStr("vc_security_name", ""),
                        ProductName = unPacker.GetStr("vc_product_name", ""),
                        ClientName = unPacker.GetStr("vc_client_name", ""),
                        EntrustAmountDouble = unPacker.GetDouble("n_entrust_amount", 0d),
                        WithdrawAmountDouble = unPacker.GetDouble("n_withdraw_amount", 0d),
                        BusinessAmountDouble = unPacker.GetDouble("n_business_amount", 0d),
                        BatchNo = unPacker.GetStr("vc_compo_order_id", ""),
                        CompoFlag = unPacker.GetStr("vc_compo_flag", ""),
                        AlgoParamText = BuildAlgoParamText(unPacker.GetStr("vc_algo_param"))
                    };
                }
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapEntrustQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }

        /// <summary>
        /// 互换成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapDealQryResponse>> QueryPTradeSwapDeal(SwapDealQryRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("n_entrust_date", request.EntrustDate);
                packer.AddField("n_order_id", request.OrderId);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730186);
                SwapDealQryResponse response = null;
                if (!unPacker.IsEmpty)
                {
                    // Like the order variant, the response is null when the reply is empty. Most
                    // fields fall back to a second name and then to a default.
                    response = new SwapDealQryResponse()
                    {
                        FundAccount = unPacker.GetStr("fund_account"),
                        ContractId = unPacker.GetStr("vc_contract_id", unPacker.GetStr("c_heyue_id", "")),
                        BusinessDate = unPacker.GetInt("n_business_date", unPacker.GetInt("n_business_date", 0)),
                        BusinessTime = unPacker.GetInt("n_business_time", unPacker.GetInt("n_business_time", 0)),
                        OrderId = unPacker.GetStr("vc_order_id", unPacker.GetStr("c_contract_id", "")),
                        OrderSide = unPacker.GetInt("n_order_side", unPacker.GetInt("n_order_action", 0)),
                        AssetType = unPacker.GetChar("c_asset_type", ' '),
                        ExchangeType = unPacker.GetStr("vc_exchange_type", ""),
                        SecurityCode = unPacker.GetStr("vc_security_code", unPacker.GetStr("c_markettype", "")),
                        BusinessAmount = unPacker.GetInt("n_business_amount", 0),
                        BusinessPrice = unPacker.GetDouble("n_business_price", 0),
                        BusinessCode = unPacker.GetStr("vc_business_code", ""),
                        PositionStr = unPacker.GetStr("c_position_str", ""),
                        TouchMode = unPacker.GetChar("c_touch_mode", ' '),
                        ClientId = unPacker.GetStr("vc_client_id", ""),
                        MoneyType = unPacker.GetChar("c_money_type", ' '),
                        BusinessReference = unPacker.GetStr("vc_quote_no", ""),
                        SecurityName = unPacker.GetStr("vc_security_name", ""),
                        ProductName = unPacker.GetStr("vc_product_name", ""),
                        ClientName = unPacker.GetStr("vc_client_name", ""),
                        OrderBalance = unPacker.GetInt("n_order_balance", unPacker.GetInt("n_business_cost", 0)),
                        StandardBalance = unPacker.GetInt("n_standard_balance", 0),
                        Balance = unPacker.GetInt("n_balance",  unPacker.GetInt("n_income", 0)),
                        BusinessAmountDouble = unPacker.GetDouble("n_business_amount", 0),
                        BatchNo = unPacker.GetStr("vc_compo_order_id", ""),
                        OrderBalanceDouble = unPacker.GetDouble("n_order_balance", 0d),
                        StandardBalanceDouble = unPacker.GetDouble("n_standard_balance", 0d),
                        BalanceDouble = unPacker.GetDouble("n_balance", 0d)
                    };
                }
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapDealQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }
        #endregion
        #region 资金划转
        /// <summary>
        /// 资金划转
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapFundQryResponse>> SwapFundQry(SwapFundQryRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("fund_account", request.FundAccount);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730187);
                SwapFundQryResponse response = new SwapFundQryResponse();
                if (!unPacker.IsEmpty)
                {
                    // The fund balance is kept both as int and as double, and the double defaults
                    // to 0.
                    response.FundBalance = unPacker.GetInt("n_fund_balance");
                    response.FundBalanceDouble = unPacker.GetDouble("n_fund_balance", 0d);
                }
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapFundQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }
        #endregion

        #region 证券代码
        /// <summary>
        /// 股票代码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapCodeQryResponse>> SwapCodeQry(SwapCodeQryRequest request)
        {
            return await Task.Run(() =>
            {
                IT2Packer packer = dataHandler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("sessionflag", 'C');
                packer.AddField("operway", request.Operway);
                packer.AddField("operid", request.Operid);
                packer.AddField("opersite", request.Opersite);
                packer.AddField("vc_junwei_code", request.SecurityCode);
                packer.EndPack();
                IT2UnPacker unPacker = UfxFunction.Call(dataHandler, 730090);
                SwapCodeQryResponse response = new SwapCodeQryResponse();
                if (!unPacker.IsEmpty)
                {
                    // Only the single result flag is returned, and it is read only when the reply
                    // carries data.
                    response.Result = unPacker.GetChar("result");
                }
                dataHandler.ReleaseT2UnPacker(unPacker);
                return new Reply<SwapCodeQryResponse>(CommonField.GetReplyInfo(unPacker), response);
            });
        }
        #endregion

        /// <summary>
        /// 委托推送解析
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public SwapEntrustQryResponse OnEntrustReturn(byte[] data)
        {
            // Parses one pushed order record into the same response shape as the order queries. It
            // returns null when the push carries no data, so callers must check for null before
            // use.
            SwapEntrustQryResponse response = null;
            IT2UnPacker unPacker = dataHandler.GetT2UnPacker(data);
            if (!unPacker.IsEmpty)
            {
                response = new SwapEntrustQryResponse()
                {
                    FundAccount = unPacker.GetStr("fund_account", ""),
                    ContractId = unPacker.GetStr("vc_contract_id", unPacker.GetStr("c_heyue_id", "")),
                    EntrustDate = unPacker.GetInt("n_entrust_date", unPacker.GetInt("n_date", 0)),
                    EntrustTime = unPacker.GetInt("n_entrust_time", unPacker.GetInt("n_time", 0)),
                    OrderId = unPacker.GetStr("vc_order_id", unPacker.GetStr("vc_contract_id", "")),
                    OrderSide = unPacker.GetInt("n_order_side", unPacker.GetInt("n_order_action", 0)),
                    OrderType = unPacker.GetInt("n_order_type", unPacker.GetInt("n_entrust_offset", 0)),
                    ExchangeType = unPacker.GetStr("vc_exchange_type", ""),
                    AssetType = unPacker.GetChar("c_asset_type", ' '),
                    OrderStatus = unPacker.GetChar("c_order_status", unPacker.GetChar("c_heyue_status", '0')),
                    SecurityCode = unPacker.GetStr("vc_security_code", unPacker.GetStr("c_markettype", "")),
                    EntrustAmount = unPacker.GetInt("n_entrust_amount", 0),
                    EntrustPrice = unPacker.GetDouble("n_entrust_price", 0d),
                    WithdrawAmount = unPacker.GetInt("n_withdraw_amount", 0),
                    BusinessAmount = unPacker.GetInt("n_business_amount", 0),
                    BusinessPrice = unPacker.GetDouble("n_business_price", 0d),
                    BusinessBalance = unPacker.GetDouble("n_business_balance", 0d),
                    CancelFlag = unPacker.GetChar("c_cancel_flag", ' '),
                    CancelInfo = unPacker.GetStr("c_cancel_info", ""),
                    PositionStr = unPacker.GetStr("c_position_str", ""),
                    AlgoParam = unPacker.GetStr("vc_algo_param", "").Trim(),
                    TouchMode = unPacker.GetChar("c_touch_mode", ' '),
                    Remark = unPacker.GetStr("vc_remark", ""),
                    QuoteNo = unPacker.GetStr("vc_quote_no", ""),
                    ClientId = unPacker.GetStr("vc_client_id", ""),
                    MoneyType = unPacker.GetChar("c_money_type", '\0'),
                    EntrustReference = unPacker.GetStr("vc_quote_no", ""),
                    SecurityName = unPacker.GetStr("vc_security_name", ""),
                    ProductName = unPacker.GetStr("vc_product_name", ""),
                    ClientName = unPacker.GetStr("vc_client_name", ""),
                    EntrustAmountDouble = unPacker.GetDouble("n_entrust_amount", 0d),
                    WithdrawAmountDouble = unPacker.GetDouble("n_withdraw_amount", 0d),
                    BusinessAmountDouble = unPacker.GetDouble("n_business_amount", 0d),
                    BatchNo = unPacker.GetStr("vc_compo_order_id", ""),
                    CompoFlag = unPacker.GetStr("vc_compo_flag", "")
                };
                response.AlgoParamText = BuildAlgoParamText(response.AlgoParam);
            }
            dataHandler.ReleaseT2UnPacker(unPacker);
            return response;
        }
    }
}
