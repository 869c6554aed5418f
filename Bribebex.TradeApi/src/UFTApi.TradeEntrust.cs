/*
 * Sends securities trading requests through a field-and-value packer interface and turns the
 * answers into Reply objects. Every method follows the same path: create a Reply, build a
 * UfxFunction with a function number and handlers, await its Call, then return the Reply. The
 * PackerHandler declares the request fields and then appends the values in the same order. For the
 * two queries, an UnPackerHandler walks the returned rows and adds one response per row to the
 * reply's Result. Each ExceptionHandler keeps only the exception message, through SetError on the
 * reply.
 */
using System;
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Queries historical entrust records for one account between BeginDate and EndDate. It
        /// returns one HKHisEntrustQryResponse per returned row in reply.Result, and Position_Str
        /// and request_num are sent along with the dates.
        /// </summary>
        public async Task<Reply<HKHisEntrustQryResponse>> TradeHisEntrustQry(HKHisEntrustQryRequest request)
        {
            // The reply is created before the UfxFunction so that the packer, unpacker and
            // exception lambdas can all capture it and write into the same object that is
            // returned.
            Reply<HKHisEntrustQryResponse> reply = new Reply<HKHisEntrustQryResponse>();
            // Awaiting Call keeps the return below from running until that task completes.
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_HIS_HKSECUPRT_TRADE_QYR,
                PackerHandler = packer =>
                {
                    // Fields are declared first, and the AddValue calls further down supply the
                    // values in exactly this order: fifteen fields, fifteen values. Adding,
                    // removing or moving a field means changing both lists at the same position.
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("Position_Str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4); 
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // Each value pairs with the field declared at the same position above. For
                    // example, request.BranchNo comes third because branch_no is the third field.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.BeginDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // One response is built per row until the unpacker reports end of data. If it
                    // is already at end, the loop body never runs and Result gets no rows.
                    while (!unpacker.IsEOF)
                    {
                        // Each property is read from the current row by column name. stock_name
                        // and Position_Str fall back to an empty string, and business_balance
                        // falls back to 0, through the two-argument overloads. BusinessPrice is
                        // derived rather than read: business_balance is divided by business_amount
                        // and rounded to two decimals. A zero amount gives 0 instead of a double
                        // division by zero, which would give infinity or NaN. For example, a
                        // balance of 1000 over an amount of 300 gives 3.333…, which is stored as
                        // 3.33.
                        HKHisEntrustQryResponse response = new HKHisEntrustQryResponse
                        {
                            InitDate = unpacker.GetInt("init_date"),
                            EntrustNo = unpacker.GetStr("entrust_no"),
                            FundAccount = unpacker.GetStr("fund_account"),
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            StockAccount = unpacker.GetStr("stock_account"),
                            StockCode = unpacker.GetStr("stock_code"),
                            StockName = unpacker.GetStr("stock_name", ""),
                            EntrustBS = unpacker.GetChar("entrust_bs"),
                            EntrustType = unpacker.GetChar("entrust_type"),
                            EntrustProp = unpacker.GetStr("entrust_prop"),
                            EntrustPrice = unpacker.GetDouble("entrust_price"),
                            EntrustAmount = unpacker.GetInt("entrust_amount"),
                            BusinessAmount = unpacker.GetInt("business_amount"),
                            BusinessBalance = unpacker.GetDouble("business_balance", 0),
                            BusinessPrice = unpacker.GetInt("business_amount", 0) == 0 ? 0 : Math.Round(unpacker.GetDouble("business_balance", 0) / unpacker.GetInt("business_amount", 0), 2),
                            EntrustStatus = unpacker.GetChar("entrust_status"),
                            ExchangeRate = unpacker.GetDouble("exchange_rate"),
                            MaxPriceLevels = unpacker.GetInt("max_price_levels"),
                            TradeTimeType = unpacker.GetChar("trade_time_type"),
                            PositionStr = unpacker.GetStr("Position_Str", "")
                        };
                        // Next is called only after the row has been added, so every column of the
                        // current row is read before the unpacker moves on.
                        reply.Result.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The handler keeps only the message and does not rethrow it. Callers learn of
                    // a failure by checking the reply's error rather than by catching an exception
                    // from this method.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Requests the account's available balance and returns one CapitalQryResponse per returned
        /// row.
        /// </summary>
        public async Task<Reply<CapitalQryResponse>> TradeCapitalQry(CapitalQryRequest request)
        {
            Reply<CapitalQryResponse> reply = new Reply<CapitalQryResponse>();
            await new UfxFunction
            {
                FunctionNo = 362840,
                PackerHandler = packer =>
                {
                    // Eleven fields are declared here, and the eleven AddValue calls below follow
                    // the same order. Here op_entrust_way is declared as Char, and Asset_prop
                    // receives request.AssetProp.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("Asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are read until end of data. Each row yields a response with only
                    // enable_balance filled, and any other columns in the row are not read.
                    while (!unpacker.IsEOF)
                    {
                        CapitalQryResponse response = new CapitalQryResponse
                        {
                            EnableBalance = unpacker.GetDouble("enable_balance")
                        };
                        reply.Result.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Submits an order with the account credentials plus exchange_type, stock_code,
        /// stock_name, entrust_amount, entrust_price, entrust_bs, entrust_prop and batch_no.
        /// </summary>
        public async Task<Reply<EntrustResponse>> TradeEntrust(EntrustRequest request)
        {
            // The packer and an error handler are attached to this call. The reply is returned as
            // constructed, and this method writes no result into it; a failure sets an error.
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
             await new UfxFunction
            {
                FunctionNo = 330250,
                PackerHandler = packer =>
                {
                    // Fifteen fields in this order are matched by the fifteen AddValue calls
                    // below. entrust_price is the only Double field in this request, and
                    // entrust_amount is an Int.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_name", T2PackerFieldType.String, 16000000, 4); 
                    packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_price", T2PackerFieldType.Double,16000000,4);
                    packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("batch_no", T2PackerFieldType.String, 16000000, 4);
                   

                    // request.EntrustPrice lands in the Double field and request.EntrustAmount in
                    // the Int field only because this order mirrors the field list. Reordering one
                    // list without the other would pair values with the wrong fields.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.StockName);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.BatchNo);
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Sends a withdraw request for the entrust identified by request.EntrustNo, together with
        /// the account credentials and entrust_prop.
        /// </summary>
        public async Task<Reply<WithdrawResponse>> TradeWithdraw(WithdrawRequest request)
        {
            // As in TradeEntrust, a packer and an error handler are attached. The reply is returned
            // without any result set here; a failure sets an error.
            Reply<WithdrawResponse> reply = new Reply<WithdrawResponse>();
            await new UfxFunction
            {
                FunctionNo = 330251,
                PackerHandler = packer =>
                {
                    // Nine fields are declared, with entrust_no as Int, and the nine AddValue
                    // calls below follow this order one for one.
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);

                    // request.EntrustNo is the eighth value, matching the Int field entrust_no
                    // declared eighth above.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.EntrustProp);
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call(); 
            return reply;
        }

        /// <summary>
        /// Packs exactly the same nine fields and values as TradeWithdraw, in the same order. The
        /// only difference between the two methods is the function number sent: 330252 instead of
        /// 330251.
        /// </summary>
        public async Task<Reply<WithdrawResponse>> TradeWithdrawAll(WithdrawRequest request)
        {
            // The reply is created first so the exception handler can capture it. There is no
            // UnPackerHandler, so nothing is added to its Result.
            Reply<WithdrawResponse> reply = new Reply<WithdrawResponse>();
            await new UfxFunction
            {
                FunctionNo = 330252,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.EntrustProp);
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned after the awaited Call, carrying an error message if the exception handler
            // ran.
            return reply;
        }
    }
}
