/*
 * Wraps three option trading queries (funds, positions, and how many contracts can be ordered) as
 * async calls. Each method builds a UfxFunction from the shared dataHandler and SysNodeId, then
 * sets a function number. It assigns a packer callback that declares request fields and then adds
 * their values, and an unpacker callback that copies result fields into a Reply. An exception
 * callback records the error on that Reply instead of throwing. All handlers are assigned before
 * Call is awaited. QueryPosition repeats the call page by page, feeding back a position string
 * taken from each page's last row.
 */
using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// 查期权资金
        /// </summary>
        public async Task<Reply<OptionQryAssetResponse>> QueryAsset(OptionQryAssetRequest request)
        {
            // The reply is created before the function so the callbacks can fill it through the
            // closure. It is returned whether or not an error was recorded.
            var reply = new Reply<OptionQryAssetResponse>();

            var fn = new UfxFunction(this.dataHandler, this.SysNodeId);
            fn.FunctionNo = OptionFunctionKey.FUNC_OPT_ASSET_QRY;
            // The nine AddValue calls follow the same order as the nine AddField calls. Adding,
            // removing or reordering a field means changing both lists together, or values land
            // under the wrong field names.
            fn.PackerHandler = (packer) =>
            {
                packer.AddField("branch_no", 'I', 16, 4);
                packer.AddField("op_entrust_way", 'C', 16, 4);
                packer.AddField("op_station", 'S', 16, 4);
                packer.AddField("client_id", 'I', 16, 4);
                packer.AddField("fund_account", 'S', 16, 4);
                packer.AddField("password", 'S', 16, 4);
                packer.AddField("password_type", 'C', 16, 4);
                packer.AddField("user_token", 'S', 16, 4);
                packer.AddField("asset_prop", 'C', 16, 4);

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue('2');//密码类型：交易密码
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
            };
            fn.UnPackerHandler = (unpacker) =>
            {
                // Each returned row becomes one response item. Next advances the unpacker, so the
                // loop ends once IsEOF turns true.
                while (!unpacker.IsEOF)
                {
                    var item = new OptionQryAssetResponse();
                    // The account is copied from the request rather than unpacked, so every item
                    // carries the account that was asked for.
                    item.FundAccount = request.FundAccount;
                    item.TotalAsset = unpacker.GetDouble("total_asset");
                    item.FundAsset = unpacker.GetDouble("fund_asset");
                    item.EnableBalance = unpacker.GetDouble("enable_balance");
                    item.EnableBailBalance = unpacker.GetDouble("enable_bail_balance");
                    item.UsedBailBalance = unpacker.GetDouble("used_bail_balance");
                    item.IncomeBalance = unpacker.GetDouble("income_balance");
                    item.RiskDegree = unpacker.GetDouble("risk_degree");
                    item.RealRiskDegree = unpacker.GetDouble("real_risk_degree");
                    item.RealUsedBail = unpacker.GetDouble("real_used_bail");
                    item.FetchBalance = unpacker.GetDouble("fetch_balance");
                    reply.Result.Add(item);
                    unpacker.Next();
                }
            };
            // Errors are not rethrown. Callers must inspect the reply to tell a failed call from
            // an empty result.
            fn.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };

            await fn.Call();
            return reply;
        }

        /// <summary>
        /// 查期权持仓
        /// </summary>
        public async Task<Reply<OptionQryPositionResponse>> QueryPosition(OptionQryPositionRequest request)
        {
            var reply = new Reply<OptionQryPositionResponse>();
            // Count is seeded with the page-size threshold so the loop condition holds on the
            // first pass. Math.Max makes a zero or negative QueryRequestNum act as a threshold of
            // 1.
            var count = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";

            // Paging continues while no error is recorded and the last page was full. With
            // QueryRequestNum 50, a first page of 50 rows triggers a second request. If that
            // request returns 12 rows, 12 < 50 ends the loop with 62 items. With QueryRequestNum 0
            // the loop keeps going until a page returns no rows.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // The counter is reset on every pass so it counts only the rows of the current
                // page.
                count = 0;
                var fn = new UfxFunction(this.dataHandler, this.SysNodeId);
                fn.FunctionNo = OptionFunctionKey.FUNC_OPT_HOLD_QRY;
                fn.PackerHandler = (packer) =>
                {
                    // Both op_branch_no and branch_no receive request.BranchNo in the values
                    // below.
                    packer.AddField("op_branch_no", 'I', 16000000, 4);
                    packer.AddField("op_entrust_way", 'C', 16000000, 4);
                    packer.AddField("op_station", 'S', 16000000, 4);
                    packer.AddField("branch_no", 'I', 16000000, 4);
                    packer.AddField("client_id", 'S', 16000000, 4);
                    packer.AddField("fund_account", 'S', 16000000, 4);
                    packer.AddField("password", 'S', 16000000, 4);
                    packer.AddField("password_type", 'C', 16000000, 4);
                    packer.AddField("user_token", 'S', 16000000, 4);
                    packer.AddField("asset_prop", 'C', 16000000, 4);
                    packer.AddField("exchange_type", 'S', 16000000, 4);
                    packer.AddField("option_account", 'S', 16000000, 4);
                    packer.AddField("hold_type", 'C', 16000000, 4);
                    packer.AddField("option_code", 'S', 16000000, 4);
                    // position_str is the paging cursor. It is sent empty on the first request.
                    packer.AddField("position_str", 'S', 16000000, 4);
                    packer.AddField("query_request_num", 'I', 16000000, 4);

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
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionAccount);
                    packer.AddValue(request.HoldType);
                    packer.AddValue(request.OptionCode);
                    // The lambda reads positionStr when packing, not when it is created. Each page
                    // therefore sends the value stored by the previous page's unpacker.
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                };
                fn.UnPackerHandler = (unpacker) =>
                {
                    while (!unpacker.IsEOF)
                    {
                        var item = new OptionQryPositionResponse();
                        item.FundAccount = unpacker.GetStr("fund_account");
                        item.ExchangeType = unpacker.GetStr("exchange_type");
                        item.OptionAccount = unpacker.GetStr("option_account");
                        item.HoldType = unpacker.GetChar("hold_type");
                        item.OptionCode = unpacker.GetStr("option_code");
                        item.StockCode = unpacker.GetStr("stock_code");
                        item.ContractCode = unpacker.GetStr("contract_code");
                        item.OptionName = unpacker.GetStr("option_name");
                        item.OptionType = unpacker.GetChar("option_type");
                        item.CurrentAmount = unpacker.GetInt("current_amount");
                        item.HoldAmount = unpacker.GetInt("hold_amount");
                        item.EnableAmount = unpacker.GetInt("enable_amount");
                        item.CostPrice = unpacker.GetDouble("cost_price");
                        item.MarketValue = unpacker.GetDouble("market_value");
                        item.CostBalance = unpacker.GetDouble("cost_balance");
                        item.IncomeBalance = unpacker.GetDouble("income_balance");
                        item.RealHoldMargin = unpacker.GetDouble("real_hold_margin");
                        item.StaticHoldMargin = unpacker.GetDouble("static_hold_margin");
                        item.ExercisePrice = unpacker.GetDouble("exercise_price");
                        item.ExerciseDate = unpacker.GetInt("exercise_date");
                        item.ExerciseIncome = unpacker.GetDouble("exercise_income");
                        // This is overwritten on every row, so after a page it holds the last
                        // row's value, which becomes the next request's cursor.
                        positionStr = unpacker.GetStr("position_str");
                        item.StockAccount = unpacker.GetStr("stock_account", "");
                        item.AmountPerHand = unpacker.GetInt("amount_per_hand", 0);
                        reply.Result.Add(item);
                        unpacker.Next();
                        // The row count feeds the loop condition that decides whether another page
                        // is requested.
                        count++;
                    }
                };
                // Items from pages already fetched remain in Result. The while condition checks
                // reply.HasError before any further page is requested.
                fn.ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                };
                await fn.Call();
            }
            return reply;
        }

        /// <summary>
        /// 查期权可委托数量
        /// </summary>
        public async Task<Reply<OptionQryEnAmountResponse>> QueryEnAmount(OptionQryEnAmountRequest request)
        {
            var reply = new Reply<OptionQryEnAmountResponse>();
            // The account found for the request's exchange type is what gets sent in the
            // option_account slot. request.OptionAccount is not used by this method.
            var stockAccount = this.FindStockAccount(request.ExchangeType);

            var fn = new UfxFunction(this.dataHandler, this.SysNodeId);
            fn.FunctionNo = 338010;
            fn.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", 'I', 16000000, 4);//委托营业部
                packer.AddField("op_entrust_way", 'C', 16000000, 4);//委托方式
                packer.AddField("op_station", 'S', 16000000, 4);//站点地址
                packer.AddField("branch_no", 'I', 16000000, 4);//营业部号
                packer.AddField("client_id", 'S', 16000000, 4);//客户代码
                packer.AddField("option_account", 'S', 16000000, 4);//股东代码
                packer.AddField("fund_account", 'S', 16000000, 4);//资金帐户
                packer.AddField("password", 'S', 16000000, 4);//委托密码
                packer.AddField("password_type", 'C', 16000000, 4);//密码类型
                packer.AddField("user_token", 'S', 16000000, 4);//委托用户凭证
                packer.AddField("asset_prop", 'C', 16000000, 4);//资产属性
                packer.AddField("exchange_type", 'S', 16000000, 4);//交易市场
                packer.AddField("option_code", 'S', 16000000, 4);//期权合约代码
                packer.AddField("entrust_price", 'D', 16000000, 4);//委托价格
                packer.AddField("entrust_bs", 'C', 16000000, 4);//委托买卖方向
                packer.AddField("entrust_oc", 'C', 16000000, 4);//开平仓标志
                packer.AddField("covered_flag", 'C', 16000000, 4);//备兑标志
                packer.AddField("entrust_prop", 'S', 16000000, 4);//委托属性

                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                // This slot corresponds to the option_account field declared sixth, so it carries
                // the looked-up stockAccount.
                packer.AddValue(stockAccount);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue('2');
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.OptionCode);
                packer.AddValue(request.EntrustPrice);
                packer.AddValue(request.EntrustBS);
                packer.AddValue(request.EntrustOC);
                packer.AddValue(request.CoveredFlag);
                packer.AddValue(request.EntrustProp);
            };
            // Unlike the other two queries, there is no row loop here. Fields are read once from
            // the unpacker's current position into reply.Response, so at most one set of values is
            // returned.
            fn.UnPackerHandler = (unpacker) =>
            {
                var item = reply.Response;
                item.EnableAmount = unpacker.GetInt("enable_amount");
                item.MaxEntrustAmount = unpacker.GetInt("max_entrust_amount");
                item.NoticeInfo = unpacker.GetStr("notice_info", "");
            };
            fn.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };
            // Awaiting Call lets the callbacks fill or flag the reply before it is returned.
            await fn.Call();
            return reply;
        }
    }
}
