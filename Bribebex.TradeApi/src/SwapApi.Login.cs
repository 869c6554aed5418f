/*
 * Builds and reads the field packets exchanged with the swap trading service through dataHandler
 * and UcfContext.T2. OnDealReturn turns one pushed deal packet into a SwapDealQryResponse.
 * SwapHeartBeat and SwapLogin each set up a UfxFunction with three callbacks: one packs the
 * request, one fills the shared reply from the answer, and one records any error on that same
 * reply. Each then awaits Call and returns the reply. The two Create...Clob methods pack lists
 * into standalone byte buffers for batch entrust and batch withdraw instructions. Every packer or
 * unpacker this file obtains directly is released in the method that took it.
 */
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
            // Stays null when the packet holds no data, so callers must check for null before
            // using the result.
            SwapDealQryResponse response = null;
            var unpacker = dataHandler.GetT2UnPacker(data);
            // An empty unpacker skips parsing entirely, but the release below still runs, so the
            // unpacker is returned on both paths.
            if (!unpacker.IsEmpty)
            {
                // Several fields read a second key as the default for the first, so the first name
                // wins when present. For example, with no contract_id but contract_no "C1",
                // ContractId becomes "C1", and with neither it becomes "". business_amount is read
                // twice, once as an int and once as a double.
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
            // Released only after all reads are done, because the initializer above pulls every
            // value from the unpacker.
            dataHandler.ReleaseT2UnPacker(unpacker);
            return response;
        }

        /// <summary>
        /// 心跳功能。
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<SwapHeartBeatResponse>> SwapHeartBeat(SwapHeartBeatRequest request)
        {
            var reply = new Reply<SwapHeartBeatResponse>();
            // Call is awaited, so by the time reply is returned below, one of the unpacking or
            // exception callbacks has had its chance to fill it.
            await new UfxFunction(dataHandler)
            {
                FunctionNo = PTradeFunctionKey.FUNC_SWAP_HEARTBEAT,
                // 打包
                PackerHandler = packer =>
                {
                    // Fields are declared before any value is added, and values fill them in
                    // declaration order, giving a single row with one column.
                    packer.AddField("User_token", T2PackerFieldType.StringType, 16000000, 4);

                    packer.AddValue(request.UserToken);
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // Writes into reply.Response directly, so the Response object created with the
                    // reply is the one returned to the caller.
                    reply.Response.UserToken = unpacker.GetStr("User_token", "");
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    // A UfxException keeps its service error code on the reply, while any other
                    // exception records only its message.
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
        public async Task<Reply<SwapLoginResponse>> SwapLogin(SwapLoginRequest request)
        {
            var reply = new Reply<SwapLoginResponse>();
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 365100,
                // 打包
                PackerHandler = packer =>
                {
                    // The seventeen fields are declared in a fixed order, and the AddValue calls
                    // below must follow exactly that order. Any insertion or swap would shift
                    // every later value into the wrong column.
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

                    // The trailing comments name the field each value lands in. This mapping is
                    // purely positional: for example, InternetPort fills get_pub_ip_info and Token
                    // fills get_matip_info.
                    packer.AddValue(request.FundAccount);                    // fund_account
                    packer.AddValue(request.Password);                       // password
                    packer.AddValue(request.AssetProp);                      // asset_prop
                    packer.AddValue(request.OpEntrustWay);                   // op_entrust_way
                    packer.AddValue(request.AppInfo);                        // client_app_info
                    packer.AddValue(request.MacAddress);                     // get_mac_address
                    packer.AddValue(request.InternetIP);                     // get_ip_info
                    packer.AddValue(request.InternetPort);                   // get_pub_ip_info
                    packer.AddValue(request.InternalIP);                     // get_inner_ip_info
                    packer.AddValue(request.CPUID);                          // get_cpu_id
                    packer.AddValue(request.DiskId);                         // get_disk_id
                    packer.AddValue(request.DiskPart);                       // get_main_disk_drive
                    packer.AddValue(request.VolInfo);                        // get_disk_sign
                    packer.AddValue(request.CpqName);                        // get_cpu_name
                    packer.AddValue(request.ClientIP);                       // get_client_ip
                    packer.AddValue(request.ClientMAC);                      // get_avaip_info
                    packer.AddValue(request.Token);                          // get_matip_info
                },
                // 解包
                UnPackerHandler = unpacker =>
                {
                    // The same Response object is filled in place, not replaced.
                    var response = reply.Response;
                    response.FundAccount = unpacker.GetStr("fund_account", "");
                    response.UserToken = unpacker.GetStr("User_token", "");
                    // AssetProp is copied from the request rather than read from the answer, so
                    // the caller gets back the value it sent.
                    response.AssetProp = request.AssetProp;
                    // Defaults to -1 when the answer has no pollingInterval, which lets callers
                    // tell a missing interval apart from zero.
                    response.PollingInterval = unpacker.GetInt("pollingInterval", -1);
                },
                // 异常
                ExceptionHandler = ex =>
                {
                    // Unlike the heartbeat, login records only the message, even when the
                    // exception carries a service error code.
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
            // An empty list yields null rather than an empty buffer. A null list throws
            // NullReferenceException here.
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
            // All four columns use the same width as the 16000000 used in the request packers,
            // since 16 * 100 * 10000 is the same number.
            packer.AddField("client_id", T2PackerFieldType.StringType, 16 * 100 * 10000, 4);
            packer.AddField("approve_qty", T2PackerFieldType.StringType, 16 * 100 * 10000, 4);
            packer.AddField("entrust_directions", T2PackerFieldType.StringType, 16 * 100 * 10000, 4);

            // 打包数据
            foreach (var info in infos)
            {
                // Each tuple becomes one row, with Item1 through Item4 filling fund_account,
                // client_id, approve_qty and entrust_directions in that order. Item2 is an int
                // placed in a column declared as a string.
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

            // The buffer was read from the packer before the packer was released, so the returned
            // array is the packed result of all rows.
            return buffer;
        }

        /// <summary>
        /// 生成批量撤单指令clob字段。
        /// </summary>
        /// <param name="infos">委托编号。</param>
        /// <returns></returns>
        public byte[] CreateBatchWithdrawClob(List<String> infos)
        {
            // Same rule as the entrust batch: no entries means null, not an empty packet.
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
                // One row per entrust number, in list order. Duplicate numbers are packed as
                // separate rows.
                packer.AddValue(info);
            }

            // 打包结束
            packer.EndPack();

            // 获得打包后的数据
            var buffer = packer.PackerBuffer;

            // 不要忘记释放打包器（需要释放的包括打包器和解包器）
            UcfContext.T2.ReleaseT2Packer(packer);

            // Holds the single entrust_no column with one row per entry of infos.
            return buffer;
        }

    }
}
