/*
 * Sends three account and market queries through UfxFunction and turns each answer into a Reply of
 * typed rows. Each async method makes a new Reply and a new UfxFunction set to a function number.
 * It then sets three closures: a packer that writes the request, an unpacker that reads rows into
 * reply.Result, and an exception handler that records the message on the reply. Awaiting Call runs
 * the exchange, and the same reply object comes back, so results and errors both reach the caller
 * through it. Only the trade-detail query filters the rows it reads.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class UFTApi
    {
        #region 成交查询
        /// <summary>
        /// 成交流水查询
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<DealQryResponse>> DealQryRequestAsync(DealQryRequest request)
        {
            // Made before the handlers because each closure below captures it; the packer,
            // unpacker and exception handler all write into this one object, which is returned
            // after Call completes.
            var reply = new Reply<DealQryResponse>();

            // The trade-detail query uses a literal function number here, while the position query
            // takes its number from UFTFunctionKey.
            var ufxFunction = new UfxFunction { FunctionNo = 332773 };
            // The closure reads request only when Call invokes it, so the request's values at that
            // moment are what get sent.
            ufxFunction.PackerHandler = packer =>
            {
                // Every field is declared with the same two size arguments; only the name and the
                // String, Int or Char type change from field to field.
                packer.AddField("Op_Entrust_Way", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Op_Station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Branch_No", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("Client_Id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Fund_Account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("User_Token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Position_Str", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Request_Num", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("Client_Guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_Info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_IP", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_MAC", T2PackerFieldType.String, 16000000, 4);

                // AddValue takes no field name, so each value pairs with the declared field in the
                // same position. Reordering, adding or removing a value without changing the
                // AddField list to match would put data under the wrong field.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            };
            // Reads the result set one row at a time until IsEOF, building one DealQryResponse per
            // row from named columns.
            ufxFunction.UnPackerHandler = unpacker =>
            {
                while (!unpacker.IsEOF)
                {
                    // Columns read with a second argument fall back to that value when absent,
                    // such as an empty StockName or a zero BusinessBalance. Columns read without
                    // one, such as EntrustNo or BusinessPrice, have no fallback given here.
                    var oRow = new DealQryResponse
                    {
                        InitDate = unpacker.GetInt("Init_Date"),// 委托日期
                        EntrustNo = unpacker.GetStr("Entrust_No"),// 委托编号
                        FundAccount = unpacker.GetStr("Fund_Account"),// 资金账号
                        ExchangeType = unpacker.GetStr("Exchange_Type"),// 交易市场
                        StockAccount = unpacker.GetStr("Stock_Account"),// 交易账户
                        StockName = unpacker.GetStr("Stock_Name", ""),// 证券名称
                        StockCode = unpacker.GetStr("Stock_Code"),// 证券代码
                        EntrustBS = unpacker.GetChar("Entrust_Bs"),// 买卖方向
                        EntrustProp = unpacker.GetStr("Entrust_Prop"),// 委托属性
                        BusinessPrice = unpacker.GetDouble("Business_Price"),// 成交价格
                        BusinessAmount = unpacker.GetInt("Business_Amount"),// 成交数量
                        BusinessBalance = unpacker.GetDouble("Business_Balance", 0),// 成交金额
                        BusinessId = unpacker.GetStr("Business_Id"),// 成交编号
                        RealType = unpacker.GetChar("Real_Type", '0'),// 回报类型
                        RealStatus = unpacker.GetChar("Real_Status", '0'),// 回报状态
                        BusinessTime = unpacker.GetInt("Business_time"),// 成交时间
                        PositionStr = unpacker.GetStr("Position_Str", "")
                    };
                    //撤单和废单的需要踢掉
                    if (oRow.RealType != '2' && oRow.RealStatus != '2')
                    {
                        // A row is kept only when neither RealType nor RealStatus is '2'. Both
                        // default to '0' when their column is missing, so such rows are kept. A
                        // row with RealType '0' and RealStatus '2' is dropped, and so is any row
                        // with RealType '2' whatever its status.
                        reply.Result.Add(oRow);
                    }
                    // The cursor is advanced whether or not the row was kept; without this call
                    // IsEOF would never turn true and the loop would not end.
                    unpacker.Next();
                }
            };
            // A failure is stored on the reply as its message rather than thrown, so the caller
            // gets a reply either way and must check it for an error.
            ufxFunction.ExceptionHandler = ex => reply.SetError(ex.Message);
            await ufxFunction.Call();
            // The returned reply holds the filtered rows when the call succeeds, or the error set
            // by the exception handler when it fails.
            return reply;
        }
        #endregion

        #region 持仓查询
        /// <summary>
        /// 查询持仓
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns></returns>
        public async Task<Reply<PositionQryResponse>> PositionQryRequestAsync(PositionQryRequest request)
        {
            // Same flow as the trade-detail query, but every row that comes back is added without
            // filtering.
            var reply = new Reply<PositionQryResponse>();

            var ufxFunction = new UfxFunction { FunctionNo = UFTFunctionKey.FUNC_SECU_HKSTOCK_QRY };
            // Differs from the trade-detail packer by sending Stock_Code, placed between
            // User_Token and Position_Str in both the field list and the value list so the two
            // stay aligned.
            ufxFunction.PackerHandler = packer =>
            {
                packer.AddField("Op_Entrust_Way", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Op_Station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Branch_No", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("Client_Id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Fund_Account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("User_Token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Stock_Code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Position_Str", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Request_Num", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("Client_Guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_Info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_IP", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_MAC", T2PackerFieldType.String, 16000000, 4);

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            };
            // Builds one PositionQryResponse per row. Most amount and price columns default to 0,
            // so a missing column shows as zero and does not stop the row from being read.
            ufxFunction.UnPackerHandler = unpacker =>
            {
                while (!unpacker.IsEOF)
                {
                    // Each row keeps its own Position_Str, the same field name the request sends.
                    // StockName, CurrentAmount and EnableAmount are read without a fallback value.
                    var oRow = new PositionQryResponse
                    {
                        FundAccount = unpacker.GetStr("Fund_Account"),// 资金账号
                        ExchangeType = unpacker.GetStr("Exchange_Type"),// 交易市场
                        StockAccount = unpacker.GetStr("Stock_Account"),// 交易账户
                        StockCode = unpacker.GetStr("Stock_Code"),// 证券代码
                        StockName = unpacker.GetStr("Stock_Name"),// 证券名称
                        StockType = unpacker.GetStr("Stock_Type"),// 股份类型
                        HoldAmount = unpacker.GetInt("Hold_Amount", 0),// 账户持仓
                        CurrentAmount = unpacker.GetInt("Current_Amount"),// 当前余额
                        EnableAmount = unpacker.GetInt("Enable_Amount"),// 可卖数量
                        RealBuyAmount = unpacker.GetInt("Real_Buy_Amount", 0),// 今买数量
                        RealSellAmount = unpacker.GetInt("Real_Sell_Amount", 0),// 今卖数量
                        UncomeBuyAmount = unpacker.GetInt("Uncome_Buy_Amount", 0),// 未成交买入
                        UncomeSellAmount = unpacker.GetInt("Uncome_Sell_Amount", 0),// 未成交卖出
                        EntrustSellAmount = unpacker.GetInt("Entrust_Sell_Amount", 0),// 委托卖出数量
                        LastPrice = unpacker.GetDouble("Last_Price", 0),// 最新价格
                        CostPrice = unpacker.GetDouble("Cost_Price", 0),// 浮动成本价
                        KeepCostPrice = unpacker.GetDouble("Keep_Cost_Price", 0),// 保本成本价（含费）
                        IncomeBalance = unpacker.GetDouble("Income_Balance", 0),// 浮动盈亏
                        MarketValue = unpacker.GetDouble("Market_Value", 0),// 最新市值
                        AvBuyPrice = unpacker.GetDouble("Av_Buy_Price", 0),// 平均买入价
                        AvIncomeBalance = unpacker.GetDouble("Av_Income_Balance", 0),// 参考盈亏
                        CostBalance = unpacker.GetDouble("Cost_Balance", 0),// 参考市值
                        PositionStr = unpacker.GetStr("Position_Str", ""),
                        DelistFlag = unpacker.GetChar("Delist_Flag", '0'),// 退市标志
                        DelistDate = unpacker.GetInt("Delist_Date", 0),// 退市日期
                        ParValue = unpacker.GetDouble("Par_Value", 0),// 面值
                        FrozenAmount = unpacker.GetInt("Frozen_Amount", 0),// 冻结数量
                        ProfitRatio = unpacker.GetDouble("Profit_Ratio", 0)// 参考盈亏比例
                    };
                    // No RealType or RealStatus check here; every row read is appended.
                    reply.Result.Add(oRow);
                    unpacker.Next();
                }
            };
            // Failures are again recorded on the reply instead of being raised.
            ufxFunction.ExceptionHandler = ex => reply.SetError(ex.Message);
            await ufxFunction.Call();
            return reply;
        }
        #endregion

        #region 港股行情报价
        /// <summary>
        /// 港股行情报价
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<HKPriceQryResponse>> HKPriceQryRequestAsync(HKPriceQryRequest request)
        {
            // This query sends no branch, client, account, password or token fields, only the
            // operation fields, spread type, paging fields and client identity fields.
            var reply = new Reply<HKPriceQryResponse>();

            var ufxFunction = new UfxFunction { FunctionNo = 332780 };
            // Nine fields are declared and nine values follow in the same order; Spread_Type is
            // the only Char field.
            ufxFunction.PackerHandler = packer =>
            {
                packer.AddField("Op_Entrust_Way", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Op_Station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Spread_Type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("Position_Str", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Request_Num", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("Client_Guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_Info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_IP", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("Client_MAC", T2PackerFieldType.String, 16000000, 4);

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                // SpreadType is sent as the third value, matching the Char field declared third.
                packer.AddValue(request.SpreadType);
                packer.AddValue(request.PositionStr);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            };
            // Each row describes one price band: where it begins, where it ends and the step
            // between prices inside it, together with its spread type and Position_Str.
            ufxFunction.UnPackerHandler = unpacker =>
            {
                while (!unpacker.IsEOF)
                {
                    // SpreadType, BeginPrice, EndPrice and StepPrice are read without fallback
                    // values; only PositionStr defaults to an empty string.
                    var oRow = new HKPriceQryResponse
                    {
                        SpreadType = unpacker.GetChar("Spread_Type"),// 价差类型
                        BeginPrice = unpacker.GetDouble("Begin_Price"),// 起始价
                        EndPrice = unpacker.GetDouble("End_Price"),// 终止价
                        StepPrice = unpacker.GetDouble("Step_Price"),// 步长价
                        PositionStr = unpacker.GetStr("Position_Str", "")
                    };
                    // Every band row is appended in the order the unpacker returns it; nothing is
                    // filtered or sorted.
                    reply.Result.Add(oRow);
                    unpacker.Next();
                }
            };
            // Errors end up on the reply here as in the other two queries, so all three methods
            // report failure the same way.
            ufxFunction.ExceptionHandler = ex => reply.SetError(ex.Message);
            await ufxFunction.Call();
            // Callers get the same reply instance the handlers filled in during Call.
            return reply;
        }
        #endregion
    }
}
