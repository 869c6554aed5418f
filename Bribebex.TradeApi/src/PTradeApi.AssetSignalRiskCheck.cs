/*
 * Sends query and check requests to a UFX node through UfxFunction. Each public method builds a
 * function object for SysNodeId, sets its function number, and attaches three handlers: a packer
 * that writes field names and then values, an unpacker that copies result rows into a Reply, and
 * an exception handler that stores the exception message on that Reply. The method awaits Call and
 * then returns the Reply, which only the handlers fill. The asset query and the risk agreement
 * file request keep request and reply in small nested classes whose methods serve as handlers,
 * while the signal query and the risk check use lambdas over local variables. The signal query
 * repeats calls page by page, sending back the last row's position string as a cursor.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// P产品类接口API
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 查询资产信息
        /// </summary>
        public async Task<Reply<AmAssetQryResponse>> QueryAssetInfoAsync(AmAssetQryRequest request)
        {
            // The state object is the only link between this method and its handlers. PackRequest
            // reads request from it, while ReadAssetRows and HandleError write into reply, which
            // is returned after Call completes.
            var state = new AmAssetQryState();
            state.request = request;
            state.reply = new Reply<AmAssetQryResponse>();
            var svc = new UfxFunction(this.SysNodeId);
            svc.FunctionNo = 362870;
            svc.PackerHandler = state.PackRequest;
            svc.UnPackerHandler = state.ReadAssetRows;
            svc.ExceptionHandler = state.HandleError;

            await svc.Call();

            return state.reply;
        }

        private sealed partial class AmAssetQryState
        {
            /// <summary>
            /// Both are set by QueryAssetInfoAsync before the handlers are attached. reply must
            /// exist by then, because ReadAssetRows and HandleError write into it.
            /// </summary>
            public AmAssetQryRequest request;
            public Reply<AmAssetQryResponse> reply;

            /// <summary>
            /// Packs function 362870: the account fields, values in the order of the fields.
            /// </summary>
            internal void PackRequest(IT2Packer packer)
            {
                // HeaderPacker comes before the field list and RequestPacker between the fields
                // and the values, as in every packer here. The nine values must match the nine
                // fields one for one, or a value lands under the wrong column.
                HeaderPacker(packer);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                RequestPacker(packer, request);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
            }

            /// <summary>
            /// Turns every remaining row into one AmAssetQryResponse and appends it to reply.Result
            /// until IsEOF. The second argument of each getter is the fallback value passed for
            /// that column: empty strings, and 0 for custodion_bank.
            /// </summary>
            internal void ReadAssetRows(IT2UnPacker unpacker)
            {
                while (!unpacker.IsEOF)
                {
                    var r = new AmAssetQryResponse();
                    r.CapitalAccount = unpacker.GetStr("capital_account", "");
                    r.CapitalAccountQh = unpacker.GetStr("capital_account_qh", "");
                    r.AccountCode = unpacker.GetStr("account_code", "");
                    r.AssetNo = unpacker.GetStr("asset_no", "");
                    r.AssetName = unpacker.GetStr("asset_name", "");
                    r.CustodionBank = unpacker.GetInt("custodion_bank", 0);
                    r.CombiNo = unpacker.GetStr("combi_no", "");
                    r.CombiName = unpacker.GetStr("combi_name", "");
                    reply.Result.Add(r);
                    // Next moves to the following row. Without it IsEOF would never become true
                    // and the loop would not end.
                    unpacker.Next();
                }
            }

            internal void HandleError(Exception ex)
            {
                // Only the message is kept on the reply, not the exception object.
                reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// 查询策略信号
        /// </summary>
        public async Task<Reply<StratetgySignalResponse>> QueryStrategySignal(StratetgySignalRequest request)
        {
            // One Reply collects the rows from every page, so Result grows across calls.
            var reply = new Reply<StratetgySignalResponse>();
            // count starts at the requested page size, so the loop runs at least once when that
            // size is 1 or more. If QueryRequestNum is 0 or negative, no call is made and the
            // reply is returned untouched.
            int count = request.QueryRequestNum;
            // positionStr is the paging cursor. It is empty on the first request and later holds
            // the position_str of the last row of the previous page.
            string positionStr = "";
            // Paging stops on an error, when a page returns no rows, or (below) when the last row
            // has no position string. Example: with QueryRequestNum 50, a first page of 50 rows
            // ending in position "p1" leads to a second call that sends "p1". If that page returns
            // 0 rows, count stays 0 and the loop ends.
            while (!reply.HasError && count >= 1)
            {
                // The counter is reset before the handlers are built and only rises as the unpacker
                // reads rows; the packer sends the requested page size.
                count = 0;
                // A fresh UfxFunction is made for each page. Its lambdas capture the same reply,
                // count and positionStr variables, so each request sees the cursor left by the
                // previous page.
                var svc = new UfxFunction(this.SysNodeId);
                svc.FunctionNo = 3100000;
                svc.PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("create_date", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.CreateDate);
                    // The same requested page size is sent on every page, not the number of rows
                    // still wanted.
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(positionStr);
                };

                svc.UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        var r = new StratetgySignalResponse();
                        r.CreateDate = unpacker.GetInt("create_date", 0);
                        r.SignalProviderId = unpacker.GetInt("signal_provider_id", 0);
                        // Unlike the other string columns, signal_provider_name is read with no
                        // fallback argument, as are the price and time columns.
                        r.SignalProviderName = unpacker.GetStr("signal_provider_name");
                        r.SignalNo = unpacker.GetStr("signal_no", "");
                        r.StrategyCode = unpacker.GetStr("strategy_code", "");
                        r.ExchangeType = unpacker.GetStr("exchange_type", "");
                        r.StockCode = unpacker.GetStr("stock_code", "");
                        r.EntrustBS = unpacker.GetChar("entrust_bs", '0');
                        r.EntrustOC = unpacker.GetChar("entrust_oc", '0');
                        r.EntrustPrice = unpacker.GetDouble("entrust_price");
                        r.LimitPrice = unpacker.GetDouble("limit_price");
                        r.StopProfitPrice = unpacker.GetDouble("stop_profit_price");
                        r.StopLossPrice = unpacker.GetDouble("stop_loss_price");
                        r.CreateTime = unpacker.GetInt("create_time");
                        r.ExpireTime = unpacker.GetInt("expire_time");
                        r.Remark = unpacker.GetStr("remark", "");
                        r.PositionStr = unpacker.GetStr("position_str", "");
                        // This is overwritten on each row, so after the loop it holds the last
                        // row's value, which becomes the cursor of the next request.
                        positionStr = r.PositionStr;

                        reply.Result.Add(r);
                        unpacker.Next();
                        // count ends as the number of rows in this page. Even a page shorter than
                        // QueryRequestNum leads to another request if its last position string is
                        // not empty.
                        count++;
                    }
                };
                svc.ExceptionHandler = ex =>
                {
                    // Setting the error ends paging at the next loop test. Rows from earlier pages
                    // were already added to reply.Result.
                    reply.SetError(ex.Message);
                };

                await svc.Call();

                // An empty cursor ends paging even after a full page. It also ends paging when the
                // first page returns no rows, because positionStr is still empty then.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            return reply;
        }

        /// <summary>
        /// 风险揭示书检查
        /// </summary>
        public async Task<Reply<RiskAgreementCheckResponse>> RiskAgreementCheck(RiskAgreementCheckRequest request)
        {
            GetStockAccount(request.ExchangeType);

            var svc = new UfxFunction(this.SysNodeId);
            var reply = new Reply<RiskAgreementCheckResponse>();
            // Function 362702 sends one order-shaped record (exchange, account, stock, entrust
            // type, side and property) and reads back a flag and a remark.
            svc.FunctionNo = 362702;

            svc.PackerHandler = packer =>
            {
                HeaderPacker(packer);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int32, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("entrust_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);

                RequestPacker(packer, request);

                // These twenty values follow the twenty AddField calls in the same order.
                // entrust_prop sits right after entrust_bs in both lists.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.EntrustType);
                packer.AddValue(request.EntrustBs);

                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
            };
            svc.UnPackerHandler = unpacker =>
            {
                // Only the current row is read, with no IsEOF loop or Next. Its columns are
                // written straight into reply.Response, with '0' and an empty string passed as
                // fallbacks.
                var r = reply.Response;

                r.NeedRegisteFlag = unpacker.GetChar("need_registerflag", '0');
                r.Remark = unpacker.GetStr("remark", "");
            };

            svc.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };

            await svc.Call();

            return reply;
        }

        private sealed partial class RiskAgreementFileGetContext
        {
            /// <summary>
            /// Kept together as in AmAssetQryState, so that WriteFileGetRequest can read the
            /// request when it is used as a packer.
            /// </summary>
            public RiskAgreementFileGetRequest request;
            public Reply<RiskAgreementFileGetResponse> reply;

            /// <summary>
            /// Packs the same account and security fields as RiskAgreementCheck but without
            /// entrust_type, entrust_bs and entrust_prop. The seventeen values follow the seventeen
            /// fields in order, with the header and RequestPacker placed as in the other packers.
            /// </summary>
            internal void WriteFileGetRequest(IT2Packer packer)
            {
                HeaderPacker(packer);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int32, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);

                RequestPacker(packer, request);

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.StockCode);

                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
            }
        }
    }
}
