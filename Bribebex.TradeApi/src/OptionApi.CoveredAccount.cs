/*
 * Each method sends one request to the options trading back end and returns the outcome in a
 * Reply, for covered-security queries, covered lock or unlock orders, stock account queries and
 * account queries. Every method follows the same sequence: create the reply, build a UfxFunction
 * on the shared dataHandler and SysNodeId, attach a packer, an unpacker and an exception handler,
 * then await Call. The handlers are lambdas that capture the request and the reply, so whatever
 * they read or record lands on the reply that is returned. Query methods append one item per
 * returned row to reply.Result, while the lock/unlock method fills the single reply.Response.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// HSUFunction Option Implement<br/>
    /// </summary>
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// 期权备兑证券查询
        /// 查询指定证券可用于备兑锁定或解锁的数量
        /// </summary>
        /// <param name="request">期权备兑查询请求数据</param>
        public async Task<Reply<OptionQryCoveredResponse>> QueryCovered(OptionQryCoveredRequest request)
        {
            // The packer, unpacker and exception handler below all close over this reply, so rows
            // and errors produced during Call end up on the object returned at the end.
            Reply<OptionQryCoveredResponse> reply = new Reply<OptionQryCoveredResponse>();

            // The account found here is packed later into the stock_account slot, after the option
            // fund account.
            var stockAccount = FindStockAccount(request.ExchangeType);

            #region 消息打包

            // FunctionNo selects the back-end service to call; the remaining setup only attaches
            // handlers, and nothing is sent until Call.
            UfxFunction fun = new UfxFunction(dataHandler, SysNodeId);
            fun.FunctionNo = OptionFunctionKey.FUNC_OPT_COVERED_QRY;
            // All fields are declared first and values are added afterwards, matched by position.
            // Adding, removing or reordering a field needs the same change in the value list, or
            // every later value shifts into the wrong column.
            fun.PackerHandler = packer =>
            {
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                // branch_no is declared a second time, and both slots receive request.BranchNo
                // from the first and fourth AddValue calls.
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("identity_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                // This second fund_account slot takes request.FundAccountOpt rather than
                // request.FundAccount, so the two fund_account values can differ.
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("lock_direction", T2PackerFieldType.Char, 16000000, 4);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                // The identity_type slot always receives the literal '2', never a value from the
                // request.
                packer.AddValue('2');
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.FundAccountOpt);
                packer.AddValue(stockAccount);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.LockDirection);
            };
            #endregion

            #region 消息解包

            // Each row is read until IsEOF and becomes one response in reply.Result. Next must be
            // called at the end of each pass or the loop keeps reading the same row. If the
            // unpacker is already at EOF, no item is added.
            fun.UnPackerHandler = unpacker =>
            {
                while (!unpacker.IsEOF)
                {
                    var res = new OptionQryCoveredResponse();
                    res.ExchangeType = unpacker.GetStr("exchange_type");
                    res.StockCode = unpacker.GetStr("stock_code");
                    res.StockName = unpacker.GetStr("stock_name");
                    res.EnableAmount = unpacker.GetInt("enable_amount");

                    reply.Result.Add(res);

                    unpacker.Next();
                }
            };

            #endregion

            #region 消息异常处理

            // An exception passed to this handler is not rethrown here; only its message is
            // recorded on the reply, so callers have to check the reply for an error.
            fun.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            #endregion

            // Every handler must be assigned before this await, because the handlers run as part
            // of Call and the reply is returned only after Call finishes.
            await fun.Call();
            return reply;

        }

        /// <summary>
        /// 期权备兑锁定解锁
        /// 按请求的数量委托备兑证券锁定或解锁
        /// </summary>
        /// <param name="request">期权备兑锁定解锁请求数据</param>
        public async Task<Reply<OptionCoveredTransResponse>> OptionCoveredTrans(OptionCoveredTransRequest request)
        {
            Reply<OptionCoveredTransResponse> reply = new Reply<OptionCoveredTransResponse>();
            // As in QueryCovered, the stock account comes from the exchange type rather than from
            // the request itself.
            var stockAccount = FindStockAccount(request.ExchangeType);
            #region 消息打包
            UfxFunction fun = new UfxFunction(dataHandler, SysNodeId);
            fun.FunctionNo = OptionFunctionKey.FUNC_OPT_COVERED_TRANS;
            fun.PackerHandler = packer =>
            {
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("identity_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                // entrust_amount is the only field added relative to QueryCovered, placed just
                // before lock_direction; the values at the end follow the same order.
                packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("lock_direction", T2PackerFieldType.Char, 16000000, 4);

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
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.LockDirection);
            };
            #endregion

            #region 消息解包
            // No IsEOF loop is used, so only the current row is read. Its fields are written
            // straight into the existing reply.Response instead of a new object.
            fun.UnPackerHandler = unpacker =>
            {
                var res = reply.Response;
                // init_date and entrust_time are read as integers, while entrust_no is read as a
                // string.
                res.InitDate = unpacker.GetInt("init_date");
                res.EntrustNo = unpacker.GetStr("entrust_no");
                res.EntrustTime = unpacker.GetInt("entrust_time");
            };
            #endregion

            #region 消息异常处理
            fun.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            #endregion

            await fun.Call();
            return reply;
        }

        /// <summary>
        /// 期权股东账户查询
        /// 期权股东账户查询
        /// </summary>
        /// <param name="request">期权股东账户查询请求数据</param>
        public async Task<Reply<StockAccountQryResponse>> QueryStockAccount(StockAccountQryRequest request)
        {
            // Unlike the covered-security methods, this request packs no stock_account; the
            // exchange type is sent as given in the request.
            Reply<StockAccountQryResponse> reply = new Reply<StockAccountQryResponse>();

            #region 消息打包
            UfxFunction fun = new UfxFunction(dataHandler, SysNodeId);
            // The function number is written as a literal here, whereas the covered methods take
            // theirs from OptionFunctionKey.
            fun.FunctionNo = 331300;
            fun.PackerHandler = packer =>
            {
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                // There is no identity_type field here, so no fixed value is inserted between
                // password and user_token.
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
            };
            #endregion

            #region 消息解包

            fun.UnPackerHandler = unpacker =>
            {

                // One StockAccountQryResponse is created per row, and Next moves to the following
                // row until IsEOF.
                while (!unpacker.IsEOF)
                {
                    reply.Result.Add(new StockAccountQryResponse
                    {
                        ExchangeType = unpacker.GetStr("exchange_type"),
                        StockAccount = unpacker.GetStr("stock_account"),
                        IdNo = unpacker.GetStr("id_no", "")
                    });

                    unpacker.Next();
                }
            };

            #endregion

            #region 消息异常处理
            fun.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            #endregion

            await fun.Call();
            return reply;
        }

        /// <summary>
        /// 期权客户开通查询
        /// 客户开通期权权限业务查询
        /// </summary>
        /// <param name="request">期权客户开通查询请求数据</param>
        public async Task<Reply<AccountQryResponse>> QueryAccount(AccountQryRequest request)
        {
            Reply<AccountQryResponse> reply = new Reply<AccountQryResponse>();

            #region 消息打包
            UfxFunction fun = new UfxFunction(dataHandler, SysNodeId);
            // This is also a literal function number; the request carries no fund_account or
            // stock_account.
            fun.FunctionNo = 331155;
            fun.PackerHandler = packer =>
            {
                // The field order differs from the other methods: it starts with op_entrust_way,
                // declares branch_no only once and ends with position_str and query_request_num.
                // The values below repeat exactly this order.
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("query_request_num", T2PackerFieldType.Int, 16000000, 4);

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.Password);
                // position_str and query_request_num are taken unchanged from the request.
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.QueryRequestNum);
            };
            #endregion

            #region 消息解包

            fun.UnPackerHandler = unpacker =>
            {
                // The list is looked up once and then appended to for each row.
                var res = reply.Result;

                while (!unpacker.IsEOF)
                {
                    AccountQryResponse tempData = new AccountQryResponse
                    {
                        FundAccount = unpacker.GetStr("fund_account"),
                        AssetProp = unpacker.GetChar("asset_prop"),
                    };
                    res.Add(tempData);

                    unpacker.Next();
                }
            };

            #endregion

            #region 消息异常处理
            // As in the other methods, a failure only sets an error message on the reply.
            fun.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            #endregion

            // The returned reply holds the accounts collected by the unpacker, or the recorded
            // error message if the call failed.
            await fun.Call();
            return reply;
        }

    }
}
