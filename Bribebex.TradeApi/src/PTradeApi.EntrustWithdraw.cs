/*
 * Sends stock order placement, order cancellation, night-session order entry and deletion, and
 * batch order submission to the back end, each as a UfxFunction call with its own function number.
 * Each method creates a Reply and sets three callbacks on the function. The packer callback
 * declares fields through HeaderPacker and then its own AddField calls, and fills values through
 * RequestPacker and then its own AddValue calls in the same order. The unpacker callback checks
 * the risk reply, except in the batch path, and fills the response; the exception callback records
 * the message. After Call is awaited, the reply is returned whether or not an error was set.
 */
using System;
using TORREBEX.Communication;
using TORREBEX.Log;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

  
   
        /// <summary>
        /// Function number for placing an order; it is also passed to CheckRiskReply, so the reply
        /// is checked against the same function that was called.
        /// </summary>
        const int PT_STOCK_ENTRUST = 362200;//股票委托请求

        /// <summary>
        /// Places one order. The stock account is resolved first, outside the packer callback, so
        /// the closure captures a settled value. The reply's response is never filled here, so
        /// success shows only as the absence of an error on the returned reply.
        /// </summary>
        public async Task<Reply<EntrustResponse>> EntrustAsync(EntrustRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            string stockAccount;
            // A null or empty StockAccount on the request falls back to the account
            // GetStockAccount returns for the request's ExchangeType; any non-empty value is sent
            // unchanged.
            if (string.IsNullOrEmpty(request.StockAccount))
            {
                stockAccount = GetStockAccount(request.ExchangeType);
            }
            else
            {
                stockAccount = request.StockAccount;
            }
            // The packer, unpacker and exception callbacks run inside Call, and Call is awaited,
            // so reply holds its final state when the method returns.
            await new UfxFunction(SysNodeId)// 新的股票委托服务
            {
                FunctionNo = PT_STOCK_ENTRUST,
                PackerHandler = packer =>
                {
                    // HeaderPacker runs before any AddField call so its columns come first,
                    // matching RequestPacker running before the AddValue calls below.
                    HeaderPacker(packer);//添加表头字段
                    // Nineteen fields follow, all declared with the same length and decimal
                    // arguments and differing only in name and type; their order fixes which
                    // AddValue fills each one.
                    packer.AddField("maccount", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("mclient_pass", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_inter_no", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_inter_name", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("stockaccountstr", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_mac_address", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("msecu_pass", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("msecu_name", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("por_entrust_no", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("market_type", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("opsite", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("hardinfo", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("mserver_ip", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("mfund_account", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);


                    // AddValue fills fields by position, so this sequence must line up one-to-one
                    // with the fields declared by HeaderPacker, RequestPacker and the AddField calls
                    // above. A mismatch shifts every later value into the wrong column.
                    RequestPacker(packer, request);
                    // The first eight values fill maccount through msecu_name in order. For
                    // example, OpEntrustWay goes into maccount and the resolved stockAccount goes
                    // into stockaccountstr.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);

                    // The remaining eleven values fill asset_prop through pt_entrust_src:
                    // EntrustNo goes to por_entrust_no, ExchangeType to market_type, ClientGuid to
                    // opsite, ClientInfo to hardinfo, and AccountCode to mfund_account.
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    string errorInfo = "";
                    // When CheckRiskReply returns false, its errorInfo text becomes the reply's
                    // error and handling stops; nothing else is read from the unpacker in either
                    // case.
                    if (!UfxCallback.CheckRiskReply(unpacker, PT_STOCK_ENTRUST, out errorInfo))
                    {
                        reply.SetError(errorInfo);
                        return;
                    }
                },
                ExceptionHandler = exp =>
                {
                    // An exception reported by the call is turned into an error on the reply
                    // through its Message, so the caller sees it as a failed Reply.
                    reply.SetError(exp.Message);
                },
            }.Call();

            // Returned both on success and on error; callers must check the reply's error state
            // rather than expect an exception.
            return reply;
        }


         

        /// <summary>
        /// Function number for cancelling an order, also used to check the risk reply of the cancel
        /// call.
        /// </summary>
        const int ENTRUST_STOCK_DELETE = 362201;//股票委托删除

        /// <summary>
        /// The awaited cancel; sent as WithdrawAsync(request).
        /// </summary>
        public Task<Reply<WithdrawResponse>> Withdraw(WithdrawRequest request)
        {
            // Adds no behaviour of its own and returns WithdrawAsync's task unchanged.
            return WithdrawAsync(request);
        }

        /// <summary>
        /// Cancels one order. It uses the same field layout as EntrustAsync, and on success it also
        /// fills the response's EntrustNo from the reply.
        /// </summary>
        public async Task<Reply<WithdrawResponse>> WithdrawAsync(WithdrawRequest request)
        {
            Reply<WithdrawResponse> reply = new Reply<WithdrawResponse>();
            // The entrust number is normalised before packing.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);

            // Unlike EntrustAsync, the stock account always comes from GetStockAccount for the
            // exchange type, and nothing on the request can override it.
            string stockAccount = GetStockAccount(request.ExchangeType);
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = ENTRUST_STOCK_DELETE,
                PackerHandler = packer =>
                {

                    // The field list and value order mirror EntrustAsync column for column. A
                    // change to one layout does not carry over to the other.
                    HeaderPacker(packer);
                    packer.AddField("maccount", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("mclient_pass", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_inter_no", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_inter_name", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("stockaccountstr", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_mac_address", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("msecu_pass", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("msecu_name", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("por_entrust_no", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("market_type", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("opsite", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("hardinfo", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("mserver_ip", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("mfund_account", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);                    
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    // The looked-up account goes into stockaccountstr, the fifth column.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // By this point EntrustNo already holds the result of GetFirstSegment,
                    // assigned before the function was built, so that is the value placed in
                    // por_entrust_no.
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);

                },
                UnPackerHandler = unpacker =>
                {
                    string errorInfo = "";
                    // A failed risk check sets the error and skips reading the entrust number, so
                    // the response keeps whatever EntrustNo it had before.
                    if (!UfxCallback.CheckRiskReply(unpacker, ENTRUST_STOCK_DELETE, out errorInfo))
                    {
                        reply.SetError(errorInfo);
                        return;
                    }
                    // The cancelled order's number comes from the reply; a reply without one
                    // leaves it empty.
                    WithdrawResponse response = reply.Response;
                    // Reached only after a passed risk check; the number is taken from the
                    // unpacker's current position.
                    response.EntrustNo = ExtractEntrustNo(unpacker);
                },
                ExceptionHandler = exp =>
                {
                    reply.SetError(exp.Message);
                },

            }.Call();

            return reply;
        }

        

        /// <summary>
        /// Function number for night-session order entry, shared between the call and its
        /// risk-reply check.
        /// </summary>
        const int ENTRUST_OP_HAND = 362615;

        /// <summary>
        /// Sends a night-session order. No stock account is resolved or sent, and the order details
        /// travel directly in the request: code, amount, price and direction.
        /// </summary>
        public async Task<Reply<EntrustResponse>> NightEntrust(EntrustRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = ENTRUST_OP_HAND,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);//添加表头字段

                    // Twenty-five fields follow. Unlike the entrust layout, this one adds
                    // mop_entrust_way, the order-detail columns, batch_no and two flag columns,
                    // and has no stockaccountstr or por_entrust_no.
                    packer.AddField("maccount", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("mop_entrust_way", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("mclient_pass", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_inter_no", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_inter_name", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_mac_address", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("msecu_pass", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("msecu_name", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("market_type", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("stockcode", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("entrust_amount", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);
                    packer.AddField("entrust_price", T2PackerFieldType.Double, maxLength: 16000000, decLen: 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("batch_no", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("opsite", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("hardinfo", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("mserver_ip", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("mconnect_cost_id", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("mann_server_no", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("hold_required_flag", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("register_sure_flag", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);


                    

                    RequestPacker(packer, request);
                    // OpEntrustWay is added twice, filling both the maccount and the
                    // mop_entrust_way columns.
                    packer.AddValue(request.OpEntrustWay);                    
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);

                    // AssetProp through ClientMAC fill asset_prop through client_mac one to one,
                    // with ExchangeType going to market_type.
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    // Amount, price and direction fill entrust_amount (Int), entrust_price
                    // (Double) and entrust_bs (Char) in that order.
                    packer.AddValue(request.EntrustAmount);//委托数量
                    packer.AddValue(request.EntrustPrice);//委托价格
                    packer.AddValue(request.EntrustBs);//买卖方向
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.BatchNo);
                    // ClientGuid, ClientInfo, ClientIP and ClientMAC fill opsite, hardinfo,
                    // mserver_ip and client_mac respectively.
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);//硬件信息
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);

                    // The instance's SysNodeId fills both mconnect_cost_id and mann_server_no.
                    packer.AddValue(SysNodeId);
                    packer.AddValue(SysNodeId);
                    // RegisteSureFlag is sent twice, filling hold_required_flag and then
                    // register_sure_flag.
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.PtEntrustSrc);

                },

                UnPackerHandler = unpacker =>
                {
                    // A failed risk check sets the error; no response fields are read.
                    if (reply.HasError) return;
                    string errorInfo = "";
                    // On a false result, errorInfo is stored as the reply error; on success, no
                    // response field is assigned.
                    if (!UfxCallback.CheckRiskReply(unpacker, ENTRUST_OP_HAND, out errorInfo))
                    {
                        reply.SetError(errorInfo);
                        return;
                    }
                    var response = reply.Response;
                },

                ExceptionHandler = exp =>
                {
                    // The exception's message becomes the reply error, as in the other methods.
                    reply.SetError(exp.Message);
                },
            }.Call();


            return reply;

        }

        /// <summary>
        /// Function number for deleting a night-session order, shared with its risk-reply check.
        /// </summary>
        const int NIGHT_ENTRUST_DELETE = 362617;//夜间委托双向删除
        /// <summary>
        /// Deletes a night-session order. Besides the common identity and credential values, the
        /// only order-specific value sent is PositionStr.
        /// </summary>
        public async Task<Reply<NightEntrustDeleteResponse>> NightEntrustDelete(NightEntrustDeleteRequest request)
        {
            Reply<NightEntrustDeleteResponse> reply = new Reply<NightEntrustDeleteResponse>();


            await new UfxFunction(SysNodeId)
            {
                FunctionNo = NIGHT_ENTRUST_DELETE,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);//添加表头字段

                    // Ten fields follow, matched by ten AddValue calls after RequestPacker.
                    packer.AddField("maccount", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("mclient_pass", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_inter_no", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_inter_name", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("android_mac_address", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("msecu_pass", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("msecu_name", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, maxLength: 16000000, decLen: 4);
                    packer.AddField("position_str", T2PackerFieldType.String, maxLength: 16000000, decLen: 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, maxLength: 16000000, decLen: 4);

                    // OpEntrustWay through UserToken fill maccount through msecu_name, then
                    // AssetProp, PositionStr and PtEntrustSrc fill asset_prop, position_str and
                    // pt_entrust_src.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);

                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.PtEntrustSrc);

                },

                UnPackerHandler = unpacker =>
                {
                    string errorInfo = "";
                    // Only the risk check is applied; a passing reply leaves the response
                    // untouched.
                    if (!UfxCallback.CheckRiskReply(unpacker, NIGHT_ENTRUST_DELETE, out errorInfo))
                    {
                        reply.SetError(errorInfo);
                        return;
                    }
                },

                ExceptionHandler = exp =>
                {
                    // Records the exception's message as the reply error.
                    reply.SetError(exp.Message);
                },
            }.Call();


            return reply;
        }


        /// <summary>
        /// Function number for batch order submission.
        /// </summary>
        const int SECU_BATCH_ENTRUST = 362426;//批量委托
        /// <summary>
        /// Submits a batch order and reports totals plus one entry for each row whose return code
        /// is not "0". The stock account string falls back to GetStockAccount when the request's
        /// string is null or empty.
        /// </summary>
        public async Task<Reply<SecuBatchEntrustResponse>> SecuBatchEntrustAsync(SecuBatchEntrustRequest request)
        {
            Reply<SecuBatchEntrustResponse> reply = new Reply<SecuBatchEntrustResponse>();
            string stockAccountStr;
            if(string.IsNullOrEmpty(request.StockAccountStr))
            {
                stockAccountStr = GetStockAccount(request.ExchangeType);
            }
            else
            {
                stockAccountStr = request.StockAccountStr;
            }
          
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = SECU_BATCH_ENTRUST,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);

                    // Unlike the other layouts, these eighteen fields carry explicit lengths from
                    // Consts or small literals with decLen 0, except money_type, which is an Int
                    // with decLen 4.
                    packer.AddField("maccount",T2PackerFieldType.Char, maxLength: Consts.CLIENT_ID_LENGTH, decLen: 0);
                    packer.AddField("mclient_pass",T2PackerFieldType.Char, maxLength: Consts.PASSWORD_MAX_LENGTH, decLen: 0);
                    packer.AddField("msecu_name",T2PackerFieldType.Char, maxLength: 32, decLen: 0);
                    packer.AddField("msecu_pass",T2PackerFieldType.Char, maxLength: 32, decLen: 0);
                    packer.AddField("mserver_ip",T2PackerFieldType.Char, maxLength: Consts.MSERVER_IP_LENGTH, decLen: 0);
                    packer.AddField("android_inter_no",T2PackerFieldType.Char, maxLength: 16, decLen: 0);
                    packer.AddField("android_inter_name",T2PackerFieldType.Char, maxLength: 16, decLen: 0);
                    packer.AddField("android_mac_address", T2PackerFieldType.Char, maxLength:128, decLen: 0);
                    packer.AddField("mop_entrust_way",T2PackerFieldType.Char, maxLength: Consts.ENTRUST_WAY_LENGTH, decLen: 0);
                    packer.AddField("asset_prop",T2PackerFieldType.Char,maxLength: 32, decLen: 0);
                    packer.AddField("batch_no",T2PackerFieldType.Char, maxLength: 128, decLen: 0);
                    packer.AddField("client_mac",T2PackerFieldType.Char, maxLength: 512, decLen: 0);
                    packer.AddField("mconnect_cost_id",T2PackerFieldType.Char, maxLength: 32, decLen: 0);
                    packer.AddField("mann_server_no",T2PackerFieldType.Char, maxLength: 32, decLen: 0);
                    packer.AddField("hardinfo",T2PackerFieldType.Char, maxLength: 200, decLen: 0);
                    packer.AddField("stockaccountstr",T2PackerFieldType.Char, maxLength: 1024, decLen: 0);
                    packer.AddField("money_type",T2PackerFieldType.Int, maxLength: 16, decLen: 4);
                    packer.AddField("mfund_account",T2PackerFieldType.Char, maxLength: 64, decLen: 0);



                    // Values fill the fields in order: ClientId to maccount, Password to
                    // mclient_pass.
                    RequestPacker(packer, request);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.Password);
                    // UserToken fills msecu_name, msecu_pass and mserver_ip, and the request's own
                    // SysNodeId fills the three android fields.
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.SysNodeId);
                    packer.AddValue(request.SysNodeId);

                    packer.AddValue(request.SysNodeId);
                    // OpEntrustWay, AssetProp, BatchNo and ClientMAC fill mop_entrust_way,
                    // asset_prop, batch_no and client_mac.
                    packer.AddValue(request.OpEntrustWay);

                    packer.AddValue(request.AssetProp);
                   
                   
                    packer.AddValue(request.BatchNo);
                    packer.AddValue(request.ClientMAC);
                    // The literal "#" fills mconnect_cost_id, mann_server_no and hardinfo.
                    packer.AddValue("#");
                    packer.AddValue("#");
            

                    packer.AddValue("#");
                    // stockAccountStr, MoneyType and FundAccount fill stockaccountstr, money_type
                    // and mfund_account, closing the eighteen columns.
                    packer.AddValue(stockAccountStr);
                    packer.AddValue(request.MoneyType);


                    packer.AddValue(request.FundAccount);

                },
                UnPackerHandler = unpacker =>
                {
                    // No CheckRiskReply is applied here; the three counts are read from columns 0,
                    // 1 and 2 of the current row before the loop starts.
                    SecuBatchEntrustResponse response = reply.Response;
                    response.TotalEntrustCount = unpacker.GetIntByIndex(0);
                    response.SuccessCount = unpacker.GetIntByIndex(1);
                    response.FailCount = unpacker.GetIntByIndex(2);

                    // idx numbers the rows seen by the loop starting at 1, and the loop begins on
                    // the same row the counts were read from.
                    int idx = 1;
                    while (!unpacker.IsEOF)
                    {
                        // Three consecutive ExtractEntrustNo calls on one row supply the entrust
                        // number, return code and message; the message has trailing spaces
                        // trimmed.
                        var entrustno = ExtractEntrustNo(unpacker);
                        var retcode = ExtractEntrustNo(unpacker);
                        var retmsg = ExtractEntrustNo(unpacker).TrimEnd();//批量委托，返回的retmsg有空格

                        // Any return code other than exactly "0" counts as a failure. For example,
                        // row 3 with code "-1" and message "x" adds "3(-1):x" to EntrustFailList.
                        if (!retcode.Equals("0"))
                        {
                            response.EntrustFailList.Add(
                                idx.ToString() + "(" + retcode + "):" + retmsg
                            );
                        }
                        idx++;
                        // Next moves to the following row, and IsEOF ends the loop; if the
                        // unpacker is already at EOF, no rows are scanned and the fail list is
                        // left as it was.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = exp =>
                {
                    // An exception reported by the call becomes the reply error through its
                    // message.
                    reply.SetError(exp.Message);
                },
            }.Call();


            // The counts and fail list are returned on the reply together with any error set by
            // the exception callback.
            return reply;
        }
    }


}
