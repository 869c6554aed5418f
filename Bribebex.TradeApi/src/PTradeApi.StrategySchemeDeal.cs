/*
 * Implements three calls to the platform server API. Each call builds a UfxFunction with a fixed
 * function number, fills the request in a PackerHandler, reads the answer in an UnPackerHandler,
 * and turns an exception into an error on the Reply it returns. The handlers share state with
 * their method only through captured locals: the reply being filled and, in the deal query, the
 * position string used to ask for the next page. The deal query repeats calls until a page comes
 * back shorter than the requested size. The scheme update packs per-code detail rows into a nested
 * buffer, sends it as a raw field and unpacks a nested buffer from the answer. The stock check is
 * one call that returns one result per row.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 平台server api
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 策略查询
        /// <summary>
        /// 专业版-策略方案成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StrategySchemeDealQryResponse>> QueryStrategySchemeDeal(StrategySchemeDealQryRequest request)
        {
            // Rows from every page go into this one reply, so rows from earlier pages stay in
            // Result even if a later call fails.
            Reply<StrategySchemeDealQryResponse> reply = new Reply<StrategySchemeDealQryResponse>();
            // Seeding count with the page size lets the while test pass the first time. Math.Max
            // keeps the threshold at 1 or more, so when QueryRequestNum is 0 or less, paging goes
            // on as long as each page returns at least one row.
            int count = Math.Max(1, request.QueryRequestNum);
            // This paging cursor is shared with the handlers. The first request sends an empty
            // string, and each later request sends the PositionStr of the last row read on the
            // previous page.
            string positionStr = "";
            // Another page is asked for only while no error is recorded and the last page was
            // full. With QueryRequestNum 50, pages of 50 and 50 rows lead to a third call; if it
            // returns 20, then 20 >= 50 fails and the loop ends with 120 results. A last page of
            // exactly 50 rows costs one more call that returns no rows.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so that the test after it counts only the rows of this
                // page.
                count = 0;
                // A new function object is made for each page, so each set of handlers is attached
                // once to its own instance.
                var function = new UfxFunction(SysNodeId) { FunctionNo = 362543 };
                function.PackerHandler += packer =>
                {
                    HeaderPacker(packer);
                    // The fields are declared first and the values below are added in the same
                    // order, sixteen of each, so a new field here needs its value at the matching
                    // place.
                    packer.AddField(DRETFieldDefine.f_op_entrust_way, T2PackerFieldType.Char);
                    packer.AddField(DRETFieldDefine.f_op_station, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_branch_no, T2PackerFieldType.Int);
                    packer.AddField(DRETFieldDefine.f_client_id, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_user_token, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_asset_prop, T2PackerFieldType.Char);
                    packer.AddField(DRETFieldDefine.f_fund_account, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_password, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_client_guid, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_client_info, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_client_ip, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_mac_addr, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_pt_scheme_no, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_pt_strategy_no, T2PackerFieldType.Int);
                    packer.AddField(DRETFieldDefine.f_position_str, T2PackerFieldType.String);
                    packer.AddField(DRETFieldDefine.f_query_request_num, T2PackerFieldType.Int);
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.SchemeNo);
                    packer.AddValue(request.StrategyNo);
                    // The lambda captures the variable, not its value, so this reads the cursor
                    // set by the previous page's unpacker when the packer runs.
                    packer.AddValue(positionStr);
                    // The requested size is sent as given; only the loop threshold above is raised
                    // to at least 1.
                    packer.AddValue(request.QueryRequestNum);
                };
                function.UnPackerHandler += unpacker =>
                {
                    // Every row in the reply becomes one result, so a page with no rows adds
                    // nothing and leaves count at 0.
                    while (!unpacker.IsEOF)
                    {
                        StrategySchemeDealQryResponse response = new StrategySchemeDealQryResponse()
                        {
                            InitDate = unpacker.GetInt(DRETFieldDefine.f_init_date, 0),
                            SchemeNo = unpacker.GetStr(DRETFieldDefine.f_pt_scheme_no, ""),
                            SchemeDetailNo = unpacker.GetStr(DRETFieldDefine.f_pt_scheme_detail_no, ""),
                            StrategyNo = unpacker.GetInt(DRETFieldDefine.f_pt_strategy_no, 0),
                            BusinessId = unpacker.GetStr(DRETFieldDefine.f_business_id, ""),
                            StockCode = unpacker.GetStr(DRETFieldDefine.f_stock_code, ""),
                            PositionStr = unpacker.GetStr(DRETFieldDefine.f_position_str),
                            ExchangeType = unpacker.GetStr(DRETFieldDefine.f_exchange_type)
                        };
                        // ExtractEntrustNo reads the entrust number. Only when the row has a
                        // non-empty exchange type does FormatMessage rework it together with that
                        // type; other rows keep the extracted value.
                        response.EntrustNo = ExtractEntrustNo(unpacker);
                        if (!string.IsNullOrEmpty(response.ExchangeType))
                        {
                            response.EntrustNo = FormatMessage(response.EntrustNo, response.ExchangeType);
                        }
                        // This is overwritten on every row, so after the loop it holds the last
                        // row's position, which the next page's request sends.
                        positionStr = response.PositionStr;
                        reply.Result.Add(response);
                        unpacker.Next();
                        // count ends equal to the number of rows in this page and feeds the while
                        // test above.
                        count++;
                    }
                };
                function.ExceptionHandler += ex =>
                {
                    // The message is stored on the shared reply, and the while condition checks
                    // HasError before it asks for another page.
                    reply.SetError(ex.Message);
                };
                await function.Call();
            }
            return reply;
        }
        #endregion

        #region 专业版-策略方案修改
        /// <summary>
        /// 专业版-策略方案修改
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StrategySchemeUpdateResponse>> StrategySchemeUpdate(StrategySchemeUpdateRequest request)
        {
            // This is a single call with no paging.
            Reply<StrategySchemeUpdateResponse> reply = new Reply<StrategySchemeUpdateResponse>();
            //组装clob
            var clobPacker = new T2Packer();
            // The nested packer is built once, before the function is created. Its finished buffer
            // becomes the raw f_message_clob value of the outer request.
            clobPacker.BeginPack();
            // There are five fields per detail row, and each loop pass below adds five values in
            // this order.
            clobPacker.AddField(DRETFieldDefine.f_scheme_code, T2PackerFieldType.String);
            clobPacker.AddField(DRETFieldDefine.f_exchange_type, T2PackerFieldType.String);
            clobPacker.AddField(DRETFieldDefine.f_report_amount, T2PackerFieldType.Int);
            clobPacker.AddField(DRETFieldDefine.f_stamp, T2PackerFieldType.Char);
            clobPacker.AddField(DRETFieldDefine.f_scheme_detail_status, T2PackerFieldType.Char);
            // Each scheme code entry gives one row. An empty list gives a nested buffer with no
            // rows, and a null list makes the foreach throw before any call is made.
            foreach (var item in request.SchemeCodeInfos)
            {

                clobPacker.AddValue(item.SchemeCode);
                clobPacker.AddValue(item.ExchangeType);
                clobPacker.AddValue(item.ReportAmount);

                //操作类型，1：新增方案，2：修改方案，3：删除方案
                clobPacker.AddValue('2');
                clobPacker.AddValue(item.SchemeDetailStatus);
            }
            // EndPack closes the nested pack after the last row. PackerBuffer is read only later,
            // inside the outer packer handler.
            clobPacker.EndPack();
            var function = new UfxFunction(SysNodeId) { FunctionNo = 362544 };
            function.PackerHandler += packer =>
            {
                HeaderPacker(packer);
                // The values below follow this field order one for one, twenty-one of each. Here
                // the fund account and password come before the user token, unlike in the two
                // queries.
                packer.AddField(DRETFieldDefine.f_op_entrust_way, T2PackerFieldType.Char);
                packer.AddField(DRETFieldDefine.f_op_station, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_branch_no, T2PackerFieldType.Int);
                packer.AddField(DRETFieldDefine.f_client_id, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_fund_account, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_password, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_user_token, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_asset_prop, T2PackerFieldType.Char);
                packer.AddField(DRETFieldDefine.f_client_guid, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_client_info, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_client_ip, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_mac_addr, T2PackerFieldType.String);
                packer.AddField( DRETFieldDefine.f_pt_scheme_no, T2PackerFieldType.String);
                packer.AddField( DRETFieldDefine.f_pt_scheme_name, T2PackerFieldType.String);
                packer.AddField( DRETFieldDefine.f_pt_strategy_no, T2PackerFieldType.Int);
                packer.AddField( DRETFieldDefine.f_pt_strategy_param, T2PackerFieldType.String);
                packer.AddField( DRETFieldDefine.f_message_clob, T2PackerFieldType.Raw);
                packer.AddField( DRETFieldDefine.f_init_date, T2PackerFieldType.Int);
                packer.AddField( DRETFieldDefine.f_valid_date, T2PackerFieldType.Int);
                packer.AddField( DRETFieldDefine.f_total_quota, T2PackerFieldType.Double);
                packer.AddField( DRETFieldDefine.f_pt_entrust_src, T2PackerFieldType.Int);
                RequestPacker(packer, request);

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.SchemeNo);
                packer.AddValue(request.SchemeName);
                packer.AddValue(request.StrategyNo);
                packer.AddValue(request.StrategyParam);
                // The nested buffer built above is sent as raw bytes in the field declared Raw.
                packer.AddValue(clobPacker.PackerBuffer);
                packer.AddValue(request.InitDate);
                packer.AddValue(request.ValidDate);
                packer.AddValue(request.TotalQuota);
                packer.AddValue(request.PtEntrustSrc);
            };
            function.UnPackerHandler += unpacker =>
            {
                // Details go into the reply's existing Response object rather than into Result, so
                // this call gives one response whose SchemeDetailInfos list holds all returned
                // rows.
                StrategySchemeUpdateResponse response = reply.Response;
                var buffer = unpacker.GetRaw(DRETFieldDefine.f_message_clob);
                // A missing nested buffer leaves SchemeDetailInfos unchanged and is not treated as
                // an error.
                if (buffer!=null)
                {
                    // The returned nested data gets its own unpacker and is walked row by row,
                    // apart from the outer unpacker.
                    var temp = UcfContext.T2.GetT2UnPacker(buffer);
                    while (!temp.IsEOF)
                    {
                        DayTradeStrategySchemeDetailInfo dto = new DayTradeStrategySchemeDetailInfo()
                        {
                            SchemeCode = temp.GetStr(DRETFieldDefine.f_scheme_code),
                            ExchangeType = temp.GetStr(DRETFieldDefine.f_exchange_type),
                            SchemeDetailNo = temp.GetStr(DRETFieldDefine.f_pt_scheme_detail_no),
                            SchemeDetailStatus = temp.GetChar(DRETFieldDefine.f_scheme_detail_status),                            
                        };
                        response.SchemeDetailInfos.Add(dto);
                        temp.Next();
                    }
                }                               
            };
            function.ExceptionHandler += ex =>
            {
                // The error is recorded on the reply, which is returned either way, so callers
                // check the reply instead of catching an exception.
                reply.SetError(ex.Message);
            };
            await function.Call();
            return reply;
        }
        #endregion

        #region 策略限制说明查询
        /// <summary>
        /// 策略限制说明查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StrategyStockCheckResponse>> StrategyStockCheck(StrategyStockCheckRequest request)
        {
            Reply<StrategyStockCheckResponse> reply = new Reply<StrategyStockCheckResponse>();
            // This is one call that sends only the identity fields, with no paging, unlike the
            // deal query.
            var function = new UfxFunction(SysNodeId) { FunctionNo = 362547 };
            function.PackerHandler += packer =>
            {
                HeaderPacker(packer);

                // The twelve fields declared here match the twelve values below one for one, in
                // the same order.
                packer.AddField(DRETFieldDefine.f_op_entrust_way, T2PackerFieldType.Char);
                packer.AddField(DRETFieldDefine.f_op_station, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_branch_no, T2PackerFieldType.Int);
                packer.AddField(DRETFieldDefine.f_client_id, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_user_token, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_asset_prop, T2PackerFieldType.Char);
                packer.AddField(DRETFieldDefine.f_fund_account, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_password, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_client_guid, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_client_info, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_client_ip, T2PackerFieldType.String);
                packer.AddField(DRETFieldDefine.f_mac_addr, T2PackerFieldType.String);
                RequestPacker(packer, request);

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            };
            function.UnPackerHandler += unpacker =>
            {
                // Each returned row becomes one result. An empty answer leaves Result empty and
                // sets no error.
                while (!unpacker.IsEOF)
                {
                    StrategyStockCheckResponse response = new StrategyStockCheckResponse()
                    {
                        SchemeNo = unpacker.GetStr(DRETFieldDefine.f_pt_scheme_no),
                        SchemeCode = unpacker.GetStr(DRETFieldDefine.f_scheme_code),
                        StrategyName = unpacker.GetStr(DRETFieldDefine.f_pt_strategy_name),
                    };
                    reply.Result.Add(response);
                    unpacker.Next();
                }
            };
            function.ExceptionHandler += ex =>
            {
                // As in the other calls, the failure is recorded on the returned reply.
                reply.SetError(ex.Message);
            };
            await function.Call();
            return reply;
        }
        #endregion
    }
}
