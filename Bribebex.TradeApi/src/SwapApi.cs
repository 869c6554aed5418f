/*
 * Wraps a T2 data handler as the swap trading API. The handler is fixed by the constructor, and
 * every call goes through it: creating a subscriber, sending an asynchronous cancel, and unpacking
 * a pushed entrust message. The parser builds a SwapEntrustQryResponse and then calls
 * BuildAlgoParamText to turn the raw algorithm JSON into readable text. Account, client-name and
 * node-id values are only stored and returned through their properties.
 */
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
            // The default constructor takes the shared handler from UcfContext.T2, so all
            // instances built this way send and unpack through the same channel.
            dataHandler = UcfContext.T2;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SwapApi(IT2DataHandler t2)
        {
            // t2 is stored as given. GetSubscriber, SwapSecuWithdrawAsync and OnEntrustReturn all
            // dereference it, so it must be set before any of them is called.
            dataHandler = t2;
        }

        /// <summary>
        /// 交易API类型
        /// </summary>
        public ApiType ApiType
        {
            get
            {
                // This is a constant, so the type is Swap whatever state the instance holds.
                return ApiType.Swap;
            }
        }

        /// <summary>
        /// 股东账户信息
        /// </summary>
        public System.Collections.Generic.List<StockAccountQryResponse> StockAccountInfos
        {
            get { return stockAccounts; }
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
            set { _nodeId = value; }
        }

        /// <summary>
        /// 获取订阅器
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MC2Subscriber GetSubscriber(string name)
        {
            // Only the name varies. The three numeric arguments are the same for every subscriber
            // this class creates.
            return dataHandler.GetSubscriber(name, 30000, 256, 512);
        }

        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            // Challenge is not offered by this API and always throws, as in the other non-stock APIs.
            throw new NotSupportedException();
        }




        #region 交易信息
        /// <summary>
        /// Returns an empty string for null or empty input. Otherwise the result starts with the
        /// strategy label, and each optional part is appended after a full-width comma in a fixed
        /// order: start, end, ratio, display amount, max volume. For example, JSON with Strategy
        /// and EndTime set and StartTime as "" yields only the strategy part and the end-time part.
        /// </summary>
        private string BuildAlgoParamText(string jsonAlgoParam)
        {
            StringBuilder strAlgoParam = new StringBuilder();
            if (!string.IsNullOrEmpty(jsonAlgoParam))
            {
                // Invalid JSON makes Newtonsoft throw here. The exception is not caught, so it
                // propagates out through OnEntrustReturn.
                var algoParam = JsonConvert.DeserializeObject<SwapAlgoParamInfo>(jsonAlgoParam);
                strAlgoParam.Append($"算法类型：{algoParam.Strategy}");
                // Presence is tested by searching the raw JSON text for the key name, not the
                // parsed object. The start and end times also need a non-empty value, while the
                // three numeric parts below are appended whenever their key text appears, even if
                // the value is zero.
                if (jsonAlgoParam.Contains("StartTime") && !string.IsNullOrEmpty(algoParam.StartTime))
                {
                    strAlgoParam.Append($"，开始时间：{algoParam.StartTime}");
                }

                if (jsonAlgoParam.Contains("EndTime") && !string.IsNullOrEmpty(algoParam.EndTime))
                {
                    strAlgoParam.Append($"，结束时间：{algoParam.EndTime}");
                }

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

        #endregion

        #region 交易委托

        /// <summary>
        /// Sends the cancel without waiting for the reply and returns the integer result of
        /// CallAsync. The reply is matched later by requestId; the fields are those of the
        /// synchronous cancel on the same function number, in the same order as their values.
        /// </summary>
        public int SwapSecuWithdrawAsync(SwapSecuWithdrawRequest request, int requestId)
        {
            // The function number selects the same cancel service as the synchronous call.
            // CallAsync sends the packed request tagged with requestId and returns its integer
            // result at once, without waiting for a reply.
            return new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_SECU_ENTRUST_WITHDRAW,
                PackerHandler = t2 =>
                {
                    // All eight field definitions are added before any value, and the same width
                    // and scale arguments are used for each. The value list below must keep
                    // exactly this order, because each value fills the field at the same position.
                    t2.AddField(Ufx.User_Token, T2PackerFieldType.String, 16000000, 4);
                    t2.AddField(Ufx.Contract_Id, T2PackerFieldType.String, 16000000, 4);
                    t2.AddField(Ufx.Order_Id, T2PackerFieldType.String, 16000000, 4);
                    t2.AddField(Ufx.Security_Code, T2PackerFieldType.String, 16000000, 4);
                    t2.AddField(Ufx.Exchange_Type, T2PackerFieldType.String, 16000000, 4);
                    t2.AddField(Ufx.Order_Side, T2PackerFieldType.Int, 16000000, 4);
                    t2.AddField(Ufx.Order_Type, T2PackerFieldType.Int, 16000000, 4);
                    t2.AddField(Ufx.Entrust_Reference, T2PackerFieldType.String, 16000000, 4);
                    // The values are added in the field order above. Swapping two lines would put
                    // one request member into another member's field.
                    t2.AddValue(request.UserToken);
                    t2.AddValue(request.ContractId);
                    t2.AddValue(request.OrderId);
                    t2.AddValue(request.StockCode);
                    t2.AddValue(request.ExchangeType);
                    t2.AddValue(request.OrderSide);
                    t2.AddValue(request.OrderType);
                    t2.AddValue(request.EntrustReference);
                }
            }.CallAsync(requestId, null);
        }

        #endregion


        /// <summary>
        /// 委托推送解析
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public SwapEntrustQryResponse OnEntrustReturn(byte[] data)
        {
            // This stays null when the unpacked message is empty, so callers must check for null
            // before use.
            SwapEntrustQryResponse response = null;
            // The unpacker comes from the handler and is handed back below on both the empty and
            // the non-empty path.
            IT2UnPacker unPacker = dataHandler.GetT2UnPacker(data);
            if (!unPacker.IsEmpty)
            {
                // Each lookup passes a second lookup as its default, so a field falls back to a
                // second key when the first is absent. For example, ContractId reads
                // vc_contract_id, then c_heyue_id, then "". Note that OrderId falls back to
                // vc_contract_id, and that EntrustReference and QuoteNo both read vc_quote_no. The
                // amount keys are read twice, once as int and once as double, to fill both
                // property sets.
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
                // AlgoParam has already been trimmed, so a whitespace-only value gives empty text
                // rather than an attempt to parse JSON.
                response.AlgoParamText = BuildAlgoParamText(response.AlgoParam);
            }
            // The unpacker is released only after every field has been copied into the response.
            dataHandler.ReleaseT2UnPacker(unPacker);
            return response;
        }
    }
}
