using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换交易API
    /// </summary>
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// 解析成交回报。
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public SwapDealQryResponse OnDealReturn(byte[] data)
        {
            // Stays null when the message carries no record, so callers must check for null before
            // using the result.
            SwapDealQryResponse response = null;
            // The unpacker comes from dataHandler and is handed back at the end whether or not a
            // record was read.
            var unpacker = dataHandler.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                // Where two keys are tried, the first key wins and the second is only the fallback
                // default. For example, contract_id is used when present, otherwise contract_no,
                // otherwise "".
                response = new SwapDealQryResponse
                {
                    FundAccount = unpacker.GetStr("fund_account", ""),
                    ContractId = unpacker.GetStr("contract_id", unpacker.GetStr("contract_no", "")),
                    InitDate = unpacker.GetInt("init_date", 0),
                    RealType = unpacker.GetChar("real_type", ' '),
                    RealStatus = unpacker.GetChar("real_status", ' '),
                    ExchangeType = unpacker.GetStr("exchange_type", ""),
                    AssetType = unpacker.GetChar("asset_type", ' '),
                    SecurityCode = unpacker.GetStr("stock_code", unpacker.GetStr("security_code", "")),
                    SecurityName = unpacker.GetStr("stock_name", ""),
                    OrderSide = unpacker.GetInt("entrust_bs", unpacker.GetInt("bs_type", 0)),
                    BusinessPrice = unpacker.GetDouble("business_price", 0d),
                    BusinessAmount = unpacker.GetInt("business_amount", 0),
                    BusinessTime = unpacker.GetInt("business_time", 0),
                    BusinessId = unpacker.GetStr("business_no", ""),
                    BusinessBalance = unpacker.GetDouble("business_balance", 0d),
                    OrderId = unpacker.GetStr("order_id", unpacker.GetStr("entrust_no", "")),
                    PositionStr = unpacker.GetStr("position_str", ""),
                    WithdrawNo = unpacker.GetStr("withdraw_no", ""),
                    ClientId = unpacker.GetStr("client_id", ""),
                    AvgPx = unpacker.GetDouble("avg_px", 0d),
                    OrderStatus = unpacker.GetChar("entrust_status", ' '),
                    EntrustReference = unpacker.GetStr("entrust_reference", ""),
                    CancelInfo = unpacker.GetStr("cancel_info", ""),
                    CumQty = unpacker.GetInt("cum_qty", 0),
                    EntrustDate = unpacker.GetInt("entrust_date", 0),
                    MoneyType = unpacker.GetStr("money_type", ""),
                    BusinessAmountDouble = unpacker.GetDouble("business_amount", 0d),
                    BatchNo = unpacker.GetStr("batch_no", ""),
                    CompoFlag = unpacker.GetStr("compo_flag", "")
                };
            }
            // Released after all fields are copied out, because the response holds plain values
            // and no reference to the unpacker. Reading from it after this line is not allowed.
            dataHandler.ReleaseT2UnPacker(unpacker);
            // Null here means an empty message, not a failed parse.
            return response;
        }

        /// <summary>
        /// 心跳功能。
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<SwapHeartBeatResponse>> SendHeartBeat(SwapHeartBeatRequest request)
        {
            // Returned even on failure; the exception handler records the error on it instead of
            // throwing.
            var reply = new Reply<SwapHeartBeatResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 363000,
                // 打包
                PackerHandler = packer =>
                {
                    // The field name keeps the capital U used by this function; the login reply is
                    // read with the same spelling.
                    packer.AddField("User_token", T2PackerFieldType.StringType, 16000000, 4);

                    // Exactly one value for the one declared field, so this must stay in step with
                    // the AddField above.
                    packer.AddValue(request.UserToken);
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // The token read back here is the one the gateway returns, which may differ
                    // from the one sent.
                    reply.Response.UserToken = unpacker.GetStr("User_token", "");
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    // Gateway errors keep their error code on the reply. Any other exception only
                    // gives its message, so callers cannot rely on a code being set.
                    if (ex is UfxException ufxEx)
                    {
                        reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                },
            }.Call();
            return reply;
        }

        /// <summary>
        /// 登陆。
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<SwapLoginResponse>> Login(SwapLoginRequest request)
        {
            // The reply is filled by the handlers below and returned once Call completes, whether
            // it succeeded or failed.
            var reply = new Reply<SwapLoginResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 365100,
                // 打包
                PackerHandler = packer =>
                {
                    // The declared fields form the row layout. Values below are added
                    // positionally, so the order of the AddValue calls must match the order of
                    // these fields one for one.
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CharType, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CharType, 16000000, 4);
                    packer.AddField("client_app_info", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_mac_address", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_ip_info", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_pub_ip_info", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_inner_ip_info", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_cpu_id", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_disk_id", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_main_disk_drive", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_disk_sign", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_cpu_name", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_client_ip", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_avaip_info", T2PackerFieldType.StringType, 16000000, 4);
                    packer.AddField("get_matip_info", T2PackerFieldType.StringType, 16000000, 4);

                    // Each trailing comment names the field that this position fills. Reordering a
                    // line moves the value into another field.
                    packer.AddValue(request.FundAccount);                    // fund_account
                    packer.AddValue(request.Password);                       // password
                    packer.AddValue(request.AssetProp);                      // asset_prop
                    packer.AddValue(request.OpEntrustWay);                   // op_entrust_way
                    packer.AddValue(request.AppInfo);                        // client_app_info
                    packer.AddValue(request.MacAddress);                     // get_mac_address
                    packer.AddValue(request.InternetIP);                     // get_ip_info
                    // The port is sent in the get_pub_ip_info slot purely by position.
                    packer.AddValue(request.InternetPort);                   // get_pub_ip_info
                    packer.AddValue(request.InternalIP);                     // get_inner_ip_info
                    packer.AddValue(request.CPUID);                          // get_cpu_id
                    packer.AddValue(request.DiskId);                         // get_disk_id
                    packer.AddValue(request.DiskPart);                       // get_main_disk_drive
                    packer.AddValue(request.VolInfo);                        // get_disk_sign
                    packer.AddValue(request.CpqName);                        // get_cpu_name
                    packer.AddValue(request.ClientIP);                       // get_client_ip
                    // ClientMAC fills the get_avaip_info slot and Token fills get_matip_info, by
                    // position only.
                    packer.AddValue(request.ClientMAC);                      // get_avaip_info
                    packer.AddValue(request.Token);                          // get_matip_info
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // Fields missing from the reply fall back to the given defaults rather than
                    // throwing.
                    var response = reply.Response;
                    response.FundAccount = unpacker.GetStr("fund_account", "");
                    response.UserToken = unpacker.GetStr("User_token", "");
                    // Copied from the request, not read from the reply, so it always equals what
                    // was sent.
                    response.AssetProp = request.AssetProp;
                    // -1 marks that the gateway sent no polling interval. Callers should treat it
                    // as "not set", not as a real interval.
                    response.PollingInterval = unpacker.GetInt("pollingInterval", -1);
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    // Only the message is kept; no gateway error code is recorded here, unlike in
                    // the heartbeat.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询互换掉期期权价值表。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapOptiValueTableQryResponse>> SwapOptiValueTableQry(SwapOptiValueTableQryRequest request)
        {
            // Rows are collected in a list owned by this call, which is attached to the response
            // after reading.
            var reply = new Reply<SwapOptiValueTableQryResponse>();
            var rows = new List<SwapOptiValueTableQryItem>();
            await new UfxFunction(this.dataHandler)
            {
                FunctionNo = 367030,
                // 打包
                PackerHandler = packer =>
                {
                    // 0x0F000000 is 251,658,240, the width passed for every field in these
                    // queries.
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("current_index", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    packer.AddValue(request.PosStr);                     // position_str
                    // current_index is always sent as 0. Paging relies on position_str from the
                    // previous page instead.
                    packer.AddValue(0);                                  // current_index
                    // PageSize is sent as request_num, the number of rows asked for in one page.
                    packer.AddValue(request.PageSize);                   // request_num
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // Each row read here becomes one item, in the order the gateway returns them.
                    while (!unpacker.IsEmpty)
                    {
                        // 将互换掉期期权价值表查询响应数据添加到集合。
                        rows.Add(new SwapOptiValueTableQryItem
                        {
                            ContractId = unpacker.GetStr("contract_id"),      // contract_id                        
                            Balance = unpacker.GetDouble("balance"),          // balance                                
                            AssetType = unpacker.GetChar("asset_type"),       // asset_type                                  
                            ItemType1 = unpacker.GetChar("item_type1"),       // item_type1                          
                            ItemType2 = unpacker.GetChar("item_type2"),       // item_type2  
                        });
                    }
                    // Rows is assigned even when nothing was read, so callers get an empty list
                    // rather than null.
                    var response = reply.Response;
                    response.Rows = rows;
                    // Read after the rows; the returned position_str is what the next page request
                    // should pass as PosStr.
                    response.PositionStr = unpacker.GetStr("position_str");
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询互换掉期成交详细。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapDealDetailQryResponse>> SwapDealDetailQry(SwapDealDetailQryRequest request)
        {
            // Same paging pattern as the other queries: position_str in, rows and a new
            // position_str out.
            var reply = new Reply<SwapDealDetailQryResponse>();
            var rows = new List<SwapDealDetailQryItem>();
            await new UfxFunction(this.dataHandler)
            {
                FunctionNo = 367008,
                // 打包
                PackerHandler = packer =>
                {
                    // Declared fields set the row layout; values below fill them by position only.
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("asset_type", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("contract_id", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("current_index", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("security_code", T2PackerFieldType.StringType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    packer.AddValue(request.ExchangeType);               // exchange_type
                    packer.AddValue(request.AssetType);                  // asset_type                
                    packer.AddValue(request.BeginDate);                  // begin_date
                    packer.AddValue(request.EndDate);                    // end_date
                    packer.AddValue(request.ContractId);                 // contract_id
                    packer.AddValue(request.PosStr);                     // position_str
                    // Always 0; paging goes by position_str.
                    packer.AddValue(0);                                  // current_index
                    packer.AddValue(request.PageSize);                   // request_num
                    packer.AddValue(request.SecurityCode);               // security_code
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // Rows keep the order the gateway sends them.
                    while (!unpacker.IsEmpty)
                    {
                        // 将互换掉期成交详细查询响应数据添加到集合。
                        rows.Add(new SwapDealDetailQryItem
                        {
                            ContractId = unpacker.GetStr("contract_id"),             // contract_id
                            RealType = unpacker.GetChar("real_type"),                // real_type
                            RealStatus = unpacker.GetChar("real_status"),            // real_status                                   
                            InitDate = unpacker.GetInt("init_date"),                 // init_date                                  
                            AssetType = unpacker.GetChar("asset_type"),              // asset_type                       
                            MoneyType = unpacker.GetStr("money_type"),               // money_type               
                            SecurityCode = unpacker.GetStr("stock_code"),            // stock_code
                            SecurityName = unpacker.GetStr("stock_name"),            // stock_name                           
                            ExchangeType = unpacker.GetStr("exchange_type"),         // exchange_type
                            OrderSide = unpacker.GetInt("entrust_bs"),               // entrust_bs
                            EntrustDate = unpacker.GetInt("entrust_date"),           // entrust_date
                            OrderId = unpacker.GetStr("entrust_no"),                 // entrust_no                     
                            ClientId = unpacker.GetStr("client_id"),                 // client_id
                            ReportIndex = unpacker.GetInt("report_index"),           // report_index
                            EntrustReference = unpacker.GetStr("entrust_reference"),  // entrust_reference
                            OrderStatus = unpacker.GetChar("entrust_status"),        // entrust_status                        
                            BusinessPrice = unpacker.GetDouble("business_price"),    // business_price                                                                
                            BusinessAmountDouble = unpacker.GetDouble("business_amount"),    // business_amount

                            BusinessId = unpacker.GetStr("business_no"),             // business_no
                            BusinessTime = unpacker.GetInt("business_time"),         // business_time    
                            BusinessBalance = unpacker.GetDouble("business_balance"),// business_balance                        
                            FundAccount = unpacker.GetStr("fund_account"),           // fund_account
                            InitialValue = unpacker.GetDouble("initial_value"),      // initial_value

                            BatchNo = unpacker.GetStr("batch_no"),                   // batch_no
                            CompoFlag = unpacker.GetStr("compo_flag")                // compo_flag
                        });
                    }
                    // An empty result still yields an empty Rows list, not null.
                    var response = reply.Response;
                    response.Rows = rows;
                    // Pass this back as PosStr to fetch the following page.
                    response.PositionStr = unpacker.GetStr("position_str"); ;
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        ///  查询互换掉期场外期权合同明细
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapOptiPrePayQryResponse>> SwapOptiPrePayQry(SwapOptiPrePayQryRequest request)
        {
            // Same request shape as the deal detail query, but a different function number and
            // item type.
            var reply = new Reply<SwapOptiPrePayQryResponse>();
            var rows = new List<SwapOptiPrePayQryItem>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 367017,
                // 打包
                PackerHandler = packer =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("asset_type", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("contract_id", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("current_index", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("security_code", T2PackerFieldType.StringType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    packer.AddValue(request.ExchangeType);               // exchange_type
                    packer.AddValue(request.AssetType);                  // asset_type                
                    packer.AddValue(request.BeginDate);                  // begin_date
                    packer.AddValue(request.EndDate);                    // end_date
                    packer.AddValue(request.ContractId);                 // contract_id
                    packer.AddValue(request.PosStr);                     // position_str
                    // Always 0; continuation uses position_str.
                    packer.AddValue(0);                                  // current_index
                    packer.AddValue(request.PageSize);                   // request_num
                    packer.AddValue(request.SecurityCode);               // security_code
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // opti_cost is read twice below: once as an int into OptiCost and once as a
                    // double into OptiBalanceDouble. The double keeps any fraction the int drops;
                    // for example, 12.5 becomes 12 in OptiCost and 12.5 in OptiBalanceDouble.
                    while (!unpacker.IsEmpty)
                    {
                        // 将互换掉期场外期权合同明细查询响应数据添加到集合。
                        rows.Add(new SwapOptiPrePayQryItem
                        {
                            ContractId = unpacker.GetStr("contract_id"),          // contract_id
                            RealType = unpacker.GetChar("real_type"),             // real_type
                            OrderStatus = unpacker.GetChar("real_status"),        // real_status
                            InitDate = unpacker.GetInt("init_date"),              // init_date
                            AssetType = unpacker.GetChar("asset_type"),           // asset_type
                            MoneyType = unpacker.GetStr("money_type"),            // money_type
                            SecurityCode = unpacker.GetStr("stock_code"),         // stock_code
                            SecurityName = unpacker.GetStr("stock_name"),         // stock_name
                            ExchangeType = unpacker.GetStr("exchange_type"),      // exchange_type
                            OrderSide = unpacker.GetInt("bs_type"),               // bs_type
                            EntrustDate = unpacker.GetInt("entrust_date"),        // entrust_date
                            OptiCost = unpacker.GetInt("opti_cost"),              // opti_cost
                            TotalCost = unpacker.GetDouble("total_cost"),         // total_cost
                            OptiBalanceDouble = unpacker.GetDouble("opti_cost"),  // 定义实体类中的真正类型
                            FrozonBalance = unpacker.GetDouble("frozon_balance"), // frozon_balance
                            FrozonCost = unpacker.GetDouble("frozon_cost"),       // frozon_cost
                            TotalOptiCostDouble = unpacker.GetDouble("total_opti_cost"),  // 定义实体类中的真正类型
                            TotalOptiFeeDouble = unpacker.GetDouble("total_opti_fee"),    // 定义实体类中的真正类型
                            TotalOptiBalance = unpacker.GetDouble("total_opti_balance"),  // total_opti_balance
                            ExerciseQty = unpacker.GetDouble("exercise_qty"),     // exercise_qty
                            Balance = unpacker.GetDouble("balance"),              // balance
                            FundAccount = unpacker.GetStr("fund_account"),        // fund_account
                            AmendInitValue = unpacker.GetDouble("amend_initValue")  // amend_initValue
                        });
                    }
                    // Rows is set even when empty.
                    var response = reply.Response;
                    response.Rows = rows;
                    // The next page continues from this value.
                    response.PositionStr = unpacker.GetStr("position_str");
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询互换掉期场外期权收付流水。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapOptiPrepayFlowQryResponse>> SwapOptiPrepayFlowQry(SwapOptiPrepayFlowQryRequest request)
        {
            // Unlike the other queries, this request also declares a password field.
            var reply = new Reply<SwapOptiPrepayFlowQryResponse>();
            var rows = new List<SwapOptiPrepayFlowQryItem>();
            await new UfxFunction(this.dataHandler)
            {
                FunctionNo = 367028,
                // 打包
                PackerHandler = packer =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("password", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("asset_type", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("contract_id", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("current_index", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("deal_id", T2PackerFieldType.StringType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    // An empty string is always sent in the password position here, never the
                    // account password.
                    packer.AddValue("");                                 // password
                    packer.AddValue(request.ExchangeType);               // exchange_type
                    packer.AddValue(request.AssetType);                  // asset_type                
                    packer.AddValue(request.BeginDate);                  // begin_date
                    packer.AddValue(request.EndDate);                    // end_date
                    packer.AddValue(request.ContractId);                 // contract_id
                    packer.AddValue(request.PosStr);                     // position_str
                    // Always 0; paging is by position_str.
                    packer.AddValue(0);                                  // current_index
                    packer.AddValue(request.PageSize);                   // request_num
                    packer.AddValue(request.DealId);                     // deal_id
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // The interest_code column is stored as PriceInterest, and report_no as
                    // ReportIndex.
                    while (!unpacker.IsEmpty)
                    {
                        // 将互换掉期场外期权收付流水查询响应数据添加到集合。
                        rows.Add(new SwapOptiPrepayFlowQryItem
                        {
                            ContractId = unpacker.GetStr("contract_id"),           // contract_id                 
                            ExchangeType = unpacker.GetStr("exchange_type"),       // exchange_type                 
                            AssetType = unpacker.GetChar("asset_type"),            // asset_type    
                            InitDate = unpacker.GetInt("init_date"),               // init_date                  
                            OccurDate = unpacker.GetInt("occur_date"),             // occur_date
                            PriceInterest = unpacker.GetStr("interest_code"),      // interest_code     
                            SettleDealId = unpacker.GetStr("settle_deal_id"),      // settle_deal_id
                            FundDirection = unpacker.GetStr("fund_direction"),     // fund_direction  
                            SerialNo = unpacker.GetInt("serial_no"),               // serial_no                    
                            ReportIndex = unpacker.GetInt("report_no"),            // report_no
                            Direction = unpacker.GetStr("makeover_direction")      // makeover_direction
                        });
                    }
                    // An empty result gives an empty list, not null.
                    var response = reply.Response;
                    response.Rows = rows;
                    // Hand this back as PosStr for the next page.
                    response.PositionStr = unpacker.GetStr("position_str");
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询互换掉期架构分仓明细。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapOptiStruDetailQryResponse>> SwapOptiStruDetailQry(SwapOptiStruDetailQryRequest request)
        {
            // Filters and paging are the same as in the prepay-flow query, without the password
            // field.
            var reply = new Reply<SwapOptiStruDetailQryResponse>();
            var rows = new List<SwapOptiStruDetailQryItem>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 367026,
                // 打包
                PackerHandler = packer =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("asset_type", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("contract_id", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("current_index", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("deal_id", T2PackerFieldType.StringType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    packer.AddValue(request.ExchangeType);               // exchange_type
                    packer.AddValue(request.AssetType);                  // asset_type                
                    packer.AddValue(request.BeginDate);                  // begin_date
                    packer.AddValue(request.EndDate);                    // end_date
                    packer.AddValue(request.ContractId);                 // contract_id
                    packer.AddValue(request.PosStr);                     // position_str
                    // Always 0; position_str drives paging.
                    packer.AddValue(0);                                  // current_index
                    packer.AddValue(request.PageSize);                   // request_num
                    packer.AddValue(request.DealId);                     // deal_id
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // deal_date is read as an int in this query, whereas the split queries read it
                    // as a string.
                    while (!unpacker.IsEmpty)
                    {
                        // 将互换掉期架构分仓明细查询响应数据添加到集合。
                        rows.Add(new SwapOptiStruDetailQryItem
                        {
                            ContractId = unpacker.GetStr("contract_id"),            // contract_id
                            RealType = unpacker.GetChar("real_type"),               // real_type
                            OrderStatus = unpacker.GetChar("real_status"),          // real_status
                            InitDate = unpacker.GetInt("init_date"),                // init_date
                            AssetType = unpacker.GetChar("asset_type"),             // asset_type
                            MoneyType = unpacker.GetStr("money_type"),              // money_type
                            SecurityCode = unpacker.GetStr("stock_code"),           // stock_code
                            SecurityName = unpacker.GetStr("stock_name"),           // stock_name
                            ExchangeType = unpacker.GetStr("exchange_type"),        // exchange_type
                            OrderSide = unpacker.GetInt("bs_type"),                 // bs_type
                            EntrustDate = unpacker.GetInt("entrust_date"),          // entrust_date
                            DealDate = unpacker.GetInt("deal_date"),                // deal_date
                            OrderStr = unpacker.GetStr("order_str"),                // order_str
                            Balance = unpacker.GetDouble("balance"),                // balance
                            SettleDealChgPriceScale = unpacker.GetInt("settle_deal_chg_price_scale"), // settle_deal_chg_price_scale
                            SecurityProduct = unpacker.GetStr("security_product"),  // security_product
                            DealId = unpacker.GetStr("deal_id"),                    // deal_id
                            InitialValue = unpacker.GetDouble("initial_value"),     // initial_value
                            FundAccount = unpacker.GetStr("fund_account")           // fund_account
                        });
                    }
                    // Rows is never null after this handler runs.
                    var response = reply.Response;
                    response.Rows = rows;
                    // Continuation key for the next page.
                    response.PositionStr = unpacker.GetStr("position_str");
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询互换掉期裁剪信息。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapGetSplitFinishResponse>> SwapGetSplitFinishQry(SwapGetSplitFinishRequest request)
        {
            // Adds type and client_id filters on top of the common query fields.
            var reply = new Reply<SwapGetSplitFinishResponse>();
            var rows = new List<SwapGetSplitFinishItem>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 367106,
                // 打包
                PackerHandler = packer =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("asset_type", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("contract_id", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("current_index", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.StringType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    packer.AddValue(request.ExchangeType);               // exchange_type
                    packer.AddValue(request.AssetType);                  // asset_type                
                    packer.AddValue(request.BeginDate);                  // begin_date
                    packer.AddValue(request.EndDate);                    // end_date
                    packer.AddValue(request.ContractId);                 // contract_id
                    packer.AddValue(request.PosStr);                     // position_str
                    // Always 0; position_str drives paging.
                    packer.AddValue(0);                                  // current_index
                    packer.AddValue(request.PageSize);                   // request_num
                    packer.AddValue(request.Type);                       // type
                    packer.AddValue(request.ClientId);                   // client_id
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // The compose_type column is stored in Type. The two key spellings
                    // compensateInterest and settle_deal_chg_priceScale must match the gateway's
                    // columns exactly.
                    while (!unpacker.IsEmpty)
                    {
                        //将互换掉期裁剪信息查询响应数据添加到集合。
                        rows.Add(new SwapGetSplitFinishItem
                        {
                            ContractId = unpacker.GetStr("contract_id"),            // contract_id
                            RealType = unpacker.GetChar("real_type"),               // real_type
                            OrderStatus = unpacker.GetChar("real_status"),          // real_status
                            InitDate = unpacker.GetInt("init_date"),                // init_date
                            AssetType = unpacker.GetChar("asset_type"),             // asset_type
                            MoneyType = unpacker.GetStr("money_type"),              // money_type
                            SecurityCode = unpacker.GetStr("stock_code"),           // stock_code
                            SecurityName = unpacker.GetStr("stock_name"),           // stock_name   
                            ExchangeType = unpacker.GetStr("exchange_type"),        // exchange_type
                            OrderSide = unpacker.GetInt("bs_type"),                 // bs_type
                            EntrustDate = unpacker.GetInt("entrust_date"),          // entrust_date                   
                            DealDate = unpacker.GetStr("deal_date"),                // deal_date
                            OrderStr = unpacker.GetStr("order_str"),                // order_str
                            ChgBalance = unpacker.GetDouble("chg_balance"),         // chg_balance
                            Weight = unpacker.GetInt("weight"),                     // weight
                            CompensateInterest = unpacker.GetDouble("compensateInterest"),   // compensateInterest
                            SettleTotalBalance = unpacker.GetDouble("settle_total_balance"),    // settle_total_balance      
                            Type = unpacker.GetStr("compose_type"),                 // compose_type
                            BusinessId = unpacker.GetStr("business_id"),            // business_id
                            ReportIndex = unpacker.GetInt("report_index"),          // report_index
                            SettleDealChgPriceScale = unpacker.GetInt("settle_deal_chg_priceScale"),   // settle_deal_chg_priceScale
                            DealId = unpacker.GetStr("deal_id"),                    // deal_id
                            FundAccount = unpacker.GetStr("fund_account"),          // fund_account                      
                            InitialValue = unpacker.GetDouble("initial_value"),     // initial_value
                            AfterSplitInitialValue = unpacker.GetDouble("after_split_initial_value")   // after_split_initial_value
                        });
                    }
                    // An empty result still gives an empty Rows list.
                    var response = reply.Response;
                    response.Rows = rows;
                    // Continuation key for the next page.
                    response.PositionStr = unpacker.GetStr("position_str");
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 申报互换掉期批量标的物指令。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapSecuBatchEntrustResponse>> SwapSecuBatchEntrust(SwapSecuBatchEntrustRequest request)
        {
            // The response is captured before the call, so the unpack handler below writes
            // straight into the object returned in reply.
            var reply = new Reply<SwapSecuBatchEntrustResponse>();
            var response = reply.Response;
            await new UfxFunction(this.dataHandler)
            {
                FunctionNo = 367107,
                //打包
                PackerHandler = packer =>
                {
                    // Fields and values pair by position. The trailing comments on the values name
                    // which field each one is meant to fill.
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("cur_market_status", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("client_entrust_no", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("hand_flag", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("deal_id", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("push_price", T2PackerFieldType.DoubleType, 0x0F000000, 4);
                    packer.AddField("bs_type", T2PackerFieldType.IntType, 0x0F000000, 4);
                    // From request_num onward the fields carry the batch data; BatchNo and the
                    // following values fill them in order.
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("batch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("client_ids", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("entrust_references", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("entrust_directions", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("business_prices", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("business_amounts", T2PackerFieldType.StringType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    packer.AddValue(request.CurMarketStatus);            // cur_market_status
                    packer.AddValue(request.ClientEntrustNo);            // client_entrust_no
                    packer.AddValue(request.HandFlag);                   // hand_flag
                    packer.AddValue(request.DealId);                     // deal_id
                    packer.AddValue(request.ExchangeType);               // exchange_type
                    packer.AddValue(request.SecurityCode);               // stock_code
                    packer.AddValue(request.LimitPrice);                 // push_price
                    packer.AddValue(request.OrderSide);                  // bs_type
                    packer.AddValue(request.BatchNo);                    //批次号
                    packer.AddValue(request.ClientId);                   //股东代码
                    packer.AddValue(request.QuantityNo);                 //会话号
                    packer.AddValue(request.Direction);                  //交易方向
                    packer.AddValue(request.Price);                      //审批价
                    packer.AddValue(request.ApproveQty);                 //审批量
                },
                //解包
                UnPackerHandler = unpacker =>
                {
                    // The gateway's own error_no and error_info are kept on the response. A
                    // non-zero code here can arrive without any exception being raised.
                    response.ErrorNo = unpacker.GetString("error_no");
                    response.ErrorInfo = unpacker.GetString("error_info");
                },
                //异常
                ExceptionHandler = ex =>
                {
                    // Transport and call failures land here instead, as a message on the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 申报互换掉期批量撤单指令。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SwapBatchWithdrawResponse>> SwapBatchWithdraw(SwapBatchWithdrawRequest request)
        {
            // The response is taken up front so the unpack handler fills the object that the reply
            // returns.
            var reply = new Reply<SwapBatchWithdrawResponse>();
            var response = reply.Response;
            await new UfxFunction(this.dataHandler)
            {
                FunctionNo = 367108,
                //打包
                PackerHandler = packer =>
                {
                    // Values pair with these fields by position only.
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("entrust_no", T2PackerFieldType.StringType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    // BatchNo is the second value and follows fund_account.
                    packer.AddValue(request.BatchNo);                    //批次号
                },
                //解包
                UnPackerHandler = unpacker =>
                {
                    // The gateway's error fields are read as strings and left for the caller to
                    // interpret.
                    response.ErrorNo = unpacker.GetString("error_no");
                    response.ErrorInfo = unpacker.GetString("error_info");
                },
                //异常
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 生成批量申报指令clob字段。
        /// </summary>
        /// <param name="infos">合同编号、申报数量、账户编号、股东代码。</param>
        /// <returns></returns>
        public byte[] CreateBatchEntrustClob(List<Tuple<string, int, string, string>> infos)
        {
            // An empty list gives null instead of an empty packed buffer, so callers must handle
            // null. A null list throws before anything is packed.
            if (infos.Count == 0)
            {
                return null;
            }
            // 创建打包器
            var packer = UcfContext.T2.GetT2Packer(2);

            // 打包开始
            packer.BeginPack();
            // 定义字段
            packer.AddField("fund_account", T2PackerFieldType.StringType, 16 * 100 * 10000, 4);
            // 16 * 100 * 10000 is 16,000,000, the same width used by the heartbeat and login
            // fields.
            packer.AddField("client_id", T2PackerFieldType.StringType, 16 * 100 * 10000, 4);
            packer.AddField("approve_qty", T2PackerFieldType.StringType, 16 * 100 * 10000, 4);
            packer.AddField("entrust_directions", T2PackerFieldType.StringType, 16 * 100 * 10000, 4);

            // 打包数据
            foreach (var info in infos)
            {
                // Each tuple becomes one row with four values in Item1 to Item4 order, matching
                // the four fields above by position.
                packer.AddValue(info.Item1);
                packer.AddValue(info.Item2);
                packer.AddValue(info.Item3);
                packer.AddValue(info.Item4);
            }

            // 打包结束
            packer.EndPack();

            // 获得打包后的数据
            var buffer = packer.PackerBuffer;

            // 不要忘记释放打包器（需要释放的包括打包器和解包器）
            UcfContext.T2.ReleaseT2Packer(packer);

            // The buffer is taken from the packer before it is released, so it stays usable after
            // the packer goes back to the pool.
            return buffer;
        }

        /// <summary>
        /// 生成批量撤单指令clob字段。
        /// </summary>
        /// <param name="infos">委托编号。</param>
        /// <returns></returns>
        public byte[] CreateBatchWithdrawClob(List<String> infos)
        {
            // An empty list gives null, not an empty packed buffer. A null list throws before
            // anything is packed.
            if (infos.Count == 0)
            {
                return null;
            }
            // 创建打包器
            var packer = UcfContext.T2.GetT2Packer(2);

            // 打包开始
            packer.BeginPack();

            // 定义字段
            packer.AddField("entrust_no", T2PackerFieldType.StringType, 16 * 100 * 10000, 4);

            // 打包数据
            foreach (var info in infos)
            {
                // One row per entry, in list order, each filling the single entrust_no field.
                packer.AddValue(info);
            }

            // 打包结束
            packer.EndPack();

            // 获得打包后的数据
            var buffer = packer.PackerBuffer;

            // 不要忘记释放打包器（需要释放的包括打包器和解包器）
            UcfContext.T2.ReleaseT2Packer(packer);

            // Taken before the release, so the caller owns this buffer.
            return buffer;
        }

        /// <summary>
        /// 互换掉期合约ID查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply<SwapUltraContractIdQryResponse>> QuerySwapUltraContractId(SwapUltraContractIdQryRequest request)
        {
            // This request declares no operator or token fields, only the filters and paging
            // fields.
            var reply = new Reply<SwapUltraContractIdQryResponse>();
            var rows = new List<SwapUltraContractIdQryItem>();
            await new UfxFunction(this.dataHandler)
            {
                FunctionNo = 367009,
                PackerHandler = packer =>
                {
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("asset_type", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("init_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("finish_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("settle_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("contract_id", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("current_index", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    packer.AddValue(request.ExchangeType);               // exchange_type
                    packer.AddValue(request.AssetType);                  // asset_type                
                    packer.AddValue(request.InitDate);                   // init_date
                    packer.AddValue(request.FinishDate);                 // finish_date
                    packer.AddValue(request.SettleDate);                 // settle_date
                    packer.AddValue(request.ContractId);                 // contract_id
                    packer.AddValue(request.PosStr);                     // position_str
                    // Always 0; paging is by position_str.
                    packer.AddValue(0);                                  // current_index
                    packer.AddValue(request.PageSize);                   // request_num
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are kept in gateway order.
                    while (!unpacker.IsEmpty)
                    {
                        // 将互换掉期合约ID查询响应数据添加到集合。
                        rows.Add(new SwapUltraContractIdQryItem
                        {
                            ExchangeType = unpacker.GetStr("exchange_type"),       //exchange_type
                            AssetType = unpacker.GetChar("asset_type"),            //asset_type
                            ContractId = unpacker.GetStr("contract_id"),           // contract_id
                            InitDate = unpacker.GetInt("init_date"),               // init_date
                            SettleDate = unpacker.GetInt("settle_date"),           // settle_date
                            Balance = unpacker.GetDouble("balance"),               // balance
                            ClearBalance = unpacker.GetDouble("clear_balance"),    // clear_balance
                            ReportNo = unpacker.GetInt("report_no")                // report_no
                        });
                    }
                    // An empty result gives an empty list, not null.
                    var response = reply.Response;
                    response.Rows = rows;
                    // Continuation key for the next page.
                    response.PositionStr = unpacker.GetStr("position_str");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 互换掉期未裁剪明细查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply<SwapUnSplitQryResponse>> QuerySwapUnSplit(SwapUnSplitQryRequest request)
        {
            // Uses function 367030, the same number as the option value table query, but with
            // extra filters and a status field.
            var reply = new Reply<SwapUnSplitQryResponse>();
            var rows = new List<SwapUnSplitQryItem>();
            await new UfxFunction(this.dataHandler)
            {
                FunctionNo = 367030,
                PackerHandler = packer =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("defined_cols", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("asset_type", T2PackerFieldType.CharType, 0x0F000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("contract_id", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.StringType, 0x0F000000, 4);
                    packer.AddField("current_index", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.IntType, 0x0F000000, 4);
                    packer.AddField("status", T2PackerFieldType.StringType, 0x0F000000, 4);

                    packer.AddValue(request.FundAccount);                // fund_account
                    packer.AddValue(request.ExchangeType);               // exchange_type
                    packer.AddValue(request.AssetType);                  // asset_type                
                    packer.AddValue(request.BeginDate);                  // begin_date
                    packer.AddValue(request.EndDate);                    // end_date
                    packer.AddValue(request.ContractId);                 // contract_id
                    packer.AddValue(request.PosStr);                     // position_str
                    // Always 0; paging is by position_str.
                    packer.AddValue(0);                                  // current_index
                    packer.AddValue(request.PageSize);                   // request_num
                    packer.AddValue(request.Status);                     // status
                },
                UnPackerHandler = unpacker =>
                {
                    // Each row also carries its own position_str, separate from the one read after
                    // the loop.
                    while (!unpacker.IsEmpty)
                    {
                        //将新建掉期期权分割查询响应数据添加到集合。
                        rows.Add(new SwapUnSplitQryItem
                        {
                            ContractId = unpacker.GetStr("contract_id"),           // contract_id
                            RealType = unpacker.GetChar("real_type"),              // real_type
                            OrderStatus = unpacker.GetChar("real_status"),         // real_status
                            PositionStr = unpacker.GetStr("position_str"),         // position_str                
                            AssetType = unpacker.GetChar("asset_type"),            // asset_type
                            MoneyType = unpacker.GetStr("money_type"),             // money_type
                            SecurityCode = unpacker.GetStr("stock_code"),          // stock_code
                            SecurityName = unpacker.GetStr("stock_name"),          // stock_name   
                            ExchangeType = unpacker.GetStr("exchange_type"),       // exchange_type
                            OrderSide = unpacker.GetInt("bs_type"),                // bs_type
                            EntrustDate = unpacker.GetInt("entrust_date"),         // entrust_date                   
                            DealDate = unpacker.GetStr("deal_date"),               // deal_date
                            OrderStr = unpacker.GetStr("order_str"),               // order_str
                            ChgBalance = unpacker.GetDouble("chg_balance"),        // chg_balance
                            Weight = unpacker.GetInt("weight"),                    // weight
                            SettleTotalBalance = unpacker.GetDouble("settle_total_balance"),    // settle_total_balance      
                            Type = unpacker.GetStr("compose_type"),                // compose_type
                            BusinessId = unpacker.GetStr("business_id"),           // business_id
                            ReportIndex = unpacker.GetInt("report_index"),         // report_index
                            DealId = unpacker.GetStr("deal_id"),                   // deal_id
                            FundAccount = unpacker.GetStr("fund_account"),         // fund_account                      
                            InitialValue = unpacker.GetDouble("initial_value")

                        });
                    }
                    // Rows is set even when empty.
                    var response = reply.Response;
                    response.Rows = rows;
                    // This trailing position_str, not the per-row one, is the one to pass as
                    // PosStr for the next page.
                    response.PositionStr = unpacker.GetStr("position_str");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
    }
}
