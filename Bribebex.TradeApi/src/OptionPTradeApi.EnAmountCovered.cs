/*
 * Sends option requests through UfxFunction and turns each answer into a Reply: how many contracts
 * can be entrusted, how many securities are available for covered use, and a covered lock or
 * unlock. Each method creates its reply and gets a stock account from GetMalorneVexAccount using
 * the request's ExchangeType. It then builds a UfxFunction on the shared t2DataHandler and
 * SysNodeId with its own function number and three handlers. The packer handler runs packSender,
 * declares named fields, runs packRequestSender, then adds values in exactly the declared field
 * order. The unpacker handler copies answer fields into the reply, and the exception handler
 * records the error message with SetError.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {

        /// <summary>
        /// Asks function 362848 how much can be entrusted for one option order, described by code,
        /// price, buy/sell, open/close and covered flags, and returns a single response object
        /// rather than a list.
        /// </summary>
        public async Task<Reply<OptionQryEnAmountResponse>> QryEnAmount(OptionQryEnAmountRequest request)
        {
            // The reply is created before the call so that all three handler lambdas capture and
            // fill this same object.
            var reply = new Reply<OptionQryEnAmountResponse>();
            // Resolved once before the call so the packer lambda captures a ready value; it is
            // sent as stock_account, while ExchangeType itself is also sent as exchange_type.
            string stockAccount = GetMalorneVexAccount(request.ExchangeType);
            // The object initializer sets the function number and handlers before Call runs, and
            // the awaited call finishes before the reply is returned.
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362848,
                PackerHandler = packer =>
                {
                    // packSender runs before any field is declared, and packRequestSender runs
                    // between the field list and the values, so both keep their place relative to
                    // this method's own fields.
                    packSender(packer);
                    // 操作分支机构
                    packer.AddField("op_branch_no", T2PackerFieldType.INT, 16000000, 4);
                    // 操作方式
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    // 站点地址
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    // 分支机构
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    // 账户类型
                    packer.AddField("account_type", T2PackerFieldType.STRING, 16000000, 4);
                    // 股东代码
                    packer.AddField("stock_account", T2PackerFieldType.STRING, 16000000, 4);
                    // 资金账号
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户密码
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    // 密码类型
                    packer.AddField("password_type", T2PackerFieldType.CHAR, 16000000, 4);
                    // 客户端标识
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    // 资产属性
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    // 交易所类型
                    packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
                    // 期权合约
                    packer.AddField("option_code", T2PackerFieldType.STRING, 16000000, 4);
                    // 委托价格
                    packer.AddField("entrust_price", T2PackerFieldType.DOUBLE, 16000000, 4);
                    // 委托方向
                    packer.AddField("entrust_bs", T2PackerFieldType.CHAR, 16000000, 4);
                    // 开平标志
                    packer.AddField("entrust_oc", T2PackerFieldType.CHAR, 16000000, 4);
                    // 备兑标志
                    packer.AddField("covered_flag", T2PackerFieldType.CHAR, 16000000, 4);
                    // 委托属性
                    packer.AddField("entrust_prop", T2PackerFieldType.STRING, 16000000, 4);
                    // 可委托标志
                    packer.AddField("en_amount_type", T2PackerFieldType.CHAR, 16000000, 4);
                    // 期权类别
                    packer.AddField("option_type", T2PackerFieldType.CHAR, 16000000, 4);
                    // 内部标识号
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户端自定义数据
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    // 模拟客户端ip
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户端物理地址
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);

                    // Values are positional: the Nth AddValue fills the Nth declared field, 24 of
                    // each here, so adding or moving a field above needs the same change below or
                    // every later value lands in the wrong column.
                    packRequestSender(packer, request);
                    // BranchNo fills op_branch_no here and branch_no three values later; both
                    // columns receive the same request value.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    // ClientId is the value placed in the fifth declared field, account_type.
                    packer.AddValue(request.ClientId);
                    // stockAccount comes from GetMalorneVexAccount rather than the request and
                    // goes in sixth, right after account_type, matching this method's field order.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // password_type is always the constant character '2' here and is not taken
                    // from the request.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionCode);
                    // EntrustPrice fills the DOUBLE field entrust_price, the only floating-point
                    // field in this request.
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.EntrustOC);
                    packer.AddValue(request.CoveredFlag);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EnAmountType);
                    packer.AddValue(request.OptionType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only the current row is read into reply.Response; unlike QryCovered there is
                    // no loop, so any further rows are not visited.
                    OptionQryEnAmountResponse response = reply.Response;
                    // The second argument is the default used when the field is absent: 0 for both
                    // amounts and an empty string for notice_info.
                    response.EnableAmount = unpacker.GetInt("enable_amount", 0);
                    response.MaxEntrustAmount = unpacker.GetInt("max_entrust_amount", 0);
                    response.NoticeInfo = unpacker.GetStr("notice_info", "");
                },
                ExceptionHandler = ex =>
                {
                    // A failure reported here becomes reply state through SetError, so callers
                    // learn of it by checking the returned reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The returned reply is the one the handlers filled during the awaited call.
            return reply;
        }

        /// <summary>
        /// 查询备兑证券可用数量
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<OptionQryCoveredResponse>> QryCovered(OptionQryCoveredRequest request)
        {
            // Same call layout as QryEnAmount, but under function 362849 and with a reply whose
            // Result collects one entry per returned row.
            var reply = new Reply<OptionQryCoveredResponse>();
            // The resolved account is sent later in the field list than in QryEnAmount, after
            // fund_account_opt.
            string stockAccount = GetMalorneVexAccount(request.ExchangeType);
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362849,
                PackerHandler = packer =>
                {
                    // packSender again comes first, followed by 19 declared fields and 19 values
                    // in matching order.
                    packSender(packer);
                    // 操作分支机构
                    packer.AddField("op_branch_no", T2PackerFieldType.INT, 16000000, 4);
                    // 操作方式
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    // 站点地址
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    // 分支机构
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    // 账户类型
                    packer.AddField("account_type", T2PackerFieldType.STRING, 16000000, 4);
                    // 资金账号
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户密码
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    // 密码类型
                    packer.AddField("password_type", T2PackerFieldType.CHAR, 16000000, 4);
                    // 客户端标识
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    // 资产属性
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    // 期权交易资金账户
                    packer.AddField("fund_account_opt", T2PackerFieldType.STRING, 16000000, 4);
                    // 股东代码
                    packer.AddField("stock_account", T2PackerFieldType.STRING, 16000000, 4);
                    // 交易所类型
                    packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
                    // 证券代码
                    packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);
                    // 买卖方向
                    packer.AddField("lock_direction", T2PackerFieldType.CHAR, 16000000, 4);
                    // 内部标识号
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户端自定义数据
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    // 模拟客户端ip
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户端物理地址
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);

                    packRequestSender(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccountOpt);
                    // stock_account is the twelfth field here, so stockAccount goes right after
                    // FundAccountOpt; packing code copied from QryEnAmount would put it in the
                    // wrong column.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    // LockDirection fills lock_direction, the field whose comment above reads as
                    // buy/sell direction.
                    packer.AddValue(request.LockDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Walks every returned row until IsEOF, adding one OptionQryCoveredResponse
                    // per row to reply.Result; with zero rows nothing is added.
                    while (!unpacker.IsEOF)
                    {
                        // A new object per row keeps entries in Result independent of each other.
                        var rsp = new OptionQryCoveredResponse();
                        rsp.FundAccount = unpacker.GetStr("fund_account", "");
                        rsp.ExchangeType = unpacker.GetStr("exchange_type", "");
                        rsp.StockCode = unpacker.GetStr("stock_code", "");
                        rsp.StockName = unpacker.GetStr("stock_name", "");
                        rsp.EnableAmount = unpacker.GetInt("enable_amount", 0);
                        // StockAccount is read back from the answer, not copied from the
                        // stockAccount that was sent.
                        rsp.StockAccount = unpacker.GetStr("stock_account", "");
                        reply.Result.Add(rsp);
                        // The loop relies on Next to move toward IsEOF; without it the same row
                        // would be read again on each pass.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // As in the other methods, the error goes into the reply rather than being
                    // rethrown here.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Result holds all rows read before the handlers finished, or none if the call failed
            // before unpacking.
            return reply;
        }


        /// <summary>
        /// 备兑锁定解锁
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<OptionCoveredTransResponse>> CoveredTrans(OptionCoveredTransRequest request)
        {
            // Sends function 362850 to lock or unlock EntrustAmount of StockCode for covered use,
            // in the direction given by LockDirection, and returns one response object.
            var reply = new Reply<OptionCoveredTransResponse>();
            // The resolved account is placed after FundAccountOpt, the same position as in
            // QryCovered.
            string stockAccount = GetMalorneVexAccount(request.ExchangeType);
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362850,
                PackerHandler = packer =>
                {
                    // packSender first, then 22 declared fields; this request adds entrust_amount,
                    // account_code and asset_no to the QryCovered layout.
                    packSender(packer);
                    // 操作分支机构
                    packer.AddField("op_branch_no", T2PackerFieldType.INT, 16000000, 4);
                    // 操作方式
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    // 站点地址
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    // 分支机构
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    // 账户类型
                    packer.AddField("account_type", T2PackerFieldType.STRING, 16000000, 4);
                    // 资金账号
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户密码
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    // 密码类型
                    packer.AddField("password_type", T2PackerFieldType.CHAR, 16000000, 4);
                    // 客户端标识
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    // 资产属性
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    // 期权交易资金账户
                    packer.AddField("fund_account_opt", T2PackerFieldType.STRING, 16000000, 4);
                    // 股东代码
                    packer.AddField("stock_account", T2PackerFieldType.STRING, 16000000, 4);
                    // 交易所类型
                    packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
                    // 证券代码
                    packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);
                    // 锁定解锁数量
                    packer.AddField("entrust_amount", T2PackerFieldType.INT, 16000000, 4);
                    // 锁定方向
                    packer.AddField("lock_direction", T2PackerFieldType.CHAR, 16000000, 4);
                    // 内部标识号
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户端自定义数据
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    // 模拟客户端ip
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    // 客户端物理地址
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    // 账户编号
                    packer.AddField("account_code", T2PackerFieldType.STRING, 16000000, 4);
                    // 资管资产编号
                    packer.AddField("asset_no", T2PackerFieldType.STRING, 16000000, 4);

                    // The 22 values below must line up one to one with the fields above, ending
                    // with AccountCode and AssetNo.
                    packRequestSender(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccountOpt);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    // EntrustAmount fills the INT field entrust_amount and must come before
                    // LockDirection to match the declared order.
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.LockDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    // AccountCode and AssetNo are sent only by this method, as the last two
                    // fields.
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // Fills the single reply.Response from the current row; init_date and
                    // entrust_time are read as integers with 0 as their default.
                    OptionCoveredTransResponse response = reply.Response;
                    response.InitDate = unpacker.GetInt("init_date", 0);
                    response.EntrustNo = ReadErrorMessage(unpacker);
                    response.EntrustTime = unpacker.GetInt("entrust_time", 0);
                },
                ExceptionHandler = ex =>
                {
                    // The error message is kept on the reply, and the method still returns that
                    // reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returns the reply whether it holds the unpacked response or an error set by the
            // exception handler.
            return reply;
        }
    }
}
