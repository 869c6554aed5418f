/*
 * Queries an options trading back end over the T2 packer protocol: ReqOptionQryDeal fetches deal
 * records page by page, and ReqOptionQryAsset fetches fund and asset records in one call. Each
 * call builds a UfxFunction from the shared t2DataHandler and SysNodeId and sets a function
 * number. Its packer handler first declares fields, then adds request values in the same order.
 * Its unpacker handler reads each returned row into reply.Result, and its exception handler stores
 * the error message on the reply. The deal query feeds the last row's position_str back into the
 * next call as a cursor, so its handlers share local state with the loop around them.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Gathers every deal row across all pages into a single reply. Later pages are appended to
        /// rows already in reply.Result.
        /// </summary>
        public async Task<Reply<OptionQryDealResponse>> ReqOptionQryDeal(OptionQryDealRequest request)
        {
            // Starts at '1' so the loop body runs at least once. The unpacker then overwrites it
            // from each returned row.
            char pageFlag = '1';
            Reply<OptionQryDealResponse> reply = new Reply<OptionQryDealResponse>();
            // Seeding count with the page size lets the first loop check pass. Math.Max sets the
            // threshold to at least 1, so a zero or negative QueryRequestNum cannot make it zero
            // or below.
            int count = Math.Max(1, request.QueryRequestNum);
            // The first call sends an empty cursor. Later calls send the position_str of the last
            // row received.
            string positionStr = "";
            // Paging stops on an error, when the last row's flag is not '1', or when a page is
            // short. For example, with QueryRequestNum 50, a page of 50 rows fetches again and a
            // page of 37 stops. With QueryRequestNum 0 the threshold is 1, so any non-empty page
            // with flag '1' continues.
            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so count holds only this page's rows for the short-page
                // test.
                count = 0;
                // Each page is a separate call to function 362845 with the current positionStr.
                await new UfxFunction(t2DataHandler, SysNodeId)
                {
                    FunctionNo = 362845,
                    PackerHandler = (packer) =>
                    {
                        // The values added further down fill these fields by position, in
                        // declaration order. Adding, removing or moving a field means moving its
                        // AddValue call to match.
                        packSender(packer);
                        packer.AddField("op_branch_no", T2PackerFieldType.Int32, 16000000, 4);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int32, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("ExchangeType", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("option_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("OptionCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("StockCode", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("sort_direction", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("query_mode", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int32, 16000000, 4);
                        packer.AddField("query_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        // Called after the field declarations and before the first value, so it
                        // lines up with the declaration block above.
                        packRequestSender(packer, request);
                        // request.BranchNo fills both op_branch_no and branch_no.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);

                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // password_type is sent as a fixed '2' and is not taken from the request.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);

                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);

                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.SortDirection);

                        packer.AddValue(request.QueryMode);
                        // This is the cursor captured by the unpacker on the previous page, or
                        // empty on the first page.
                        packer.AddValue(positionStr);
                        // The raw request.QueryRequestNum is sent here, not the value clamped by
                        // Math.Max that the loop compares against.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.QueryType);

                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The flag is read for every row with '1' as the default. Only the
                            // last row's value is left when the loop condition is checked again.
                            pageFlag = unpacker.GetChar("", '1');
                            OptionQryDealResponse item = new OptionQryDealResponse();
                            item.InitDate = unpacker.GetInt("InitDate");
                            item.ExchangeType = unpacker.GetStr("ExchangeType");
                            item.FundAccount = unpacker.GetStr("FundAccount");
                            item.OptionCode = unpacker.GetStr("OptionCode");
                            item.StockCode = unpacker.GetStr("StockCode");
                            item.EntrustBS = unpacker.GetChar("EntrustBS");
                            item.EntrustOC = unpacker.GetChar("EntrustOC");
                            item.CoveredFlag = unpacker.GetChar("CoveredFlag");
                            item.EntrustNo = unpacker.GetStr("EntrustNo");
                            item.BusinessId = unpacker.GetStr("BusinessId");
                            item.BusinessAmount = unpacker.GetInt("BusinessAmount");
                            item.BusinessPrice = unpacker.GetDouble("BusinessPrice");
                            item.BusinessTime = unpacker.GetInt("BusinessTime");
                            // This is overwritten on every row, so after the page it holds the
                            // last row's position_str for the next request.
                            positionStr = unpacker.GetStr("position_str");
                            // Replaces the raw EntrustNo read above with a form derived from it
                            // and the row's exchange type.
                            item.EntrustNo = FormatEntrustNo(item.EntrustNo, item.ExchangeType);
                            reply.Result.Add(item);
                            unpacker.Next();
                            // Counts only rows actually added, which is what the short-page test
                            // compares.
                            ++count;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Records the message on the reply. The while condition checks HasError
                        // before requesting another page.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // Holds all rows collected, including rows from pages that arrived before any error.
            return reply;
        }

        /// <summary>
        /// 期权
        /// </summary>
        public async Task<Reply<OptionQryAssetResponse>> ReqOptionQryAsset(OptionQryAssetRequest request)
        {
            // Unlike the deal query there is no paging here: one call to function 362846 returns
            // all the rows that will be collected.
            Reply<OptionQryAssetResponse> reply = new Reply<OptionQryAssetResponse>();
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362846,
                PackerHandler = (packer) =>
                {
                    packSender(packer);
                    // The same positional rule applies: the value list below must follow this
                    // declaration order, with MoneyType in place of the deal query's filter and
                    // paging fields.
                    packer.AddField("op_branch_no", T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("MoneyType", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // This call sits at the same point as in the deal query, between the field
                    // declarations and the first value.
                    packRequestSender(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    // BranchNo again fills both op_branch_no and branch_no.
                    packer.AddValue(request.BranchNo);

                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The password type is fixed to '2' here as well.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);

                    packer.AddValue(request.AssetProp);
                    // The caller's MoneyType is passed to the back end in the MoneyType field.
                    packer.AddValue(request.MoneyType);

                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Each row becomes one OptionQryAssetResponse. An empty result leaves
                    // reply.Result empty without setting an error.
                    while (!unpacker.IsEOF)
                    {
                        OptionQryAssetResponse item = new OptionQryAssetResponse();
                        item.FundAccount = unpacker.GetStr("FundAccount");
                        item.YdBalance = unpacker.GetDouble("YdBalance");
                        item.YdPositionMargin = unpacker.GetDouble("YdPositionMargin");
                        item.YdFundEquity = unpacker.GetDouble("YdFundEquity");
                        item.FundEquity = unpacker.GetDouble("FundEquity");
                        item.OptionsMarketValue = unpacker.GetDouble("OptionsMarketValue");
                        item.Equity = unpacker.GetDouble("Equity");
                        item.EnableBalance = unpacker.GetDouble("EnableBalance");
                        item.WithdrawBalance = unpacker.GetDouble("WithdrawBalance");
                        item.Margin = unpacker.GetDouble("Margin");
                        item.FrozenMargin = unpacker.GetDouble("FrozenMargin");
                        item.ExerciseFrozenMargin = unpacker.GetDouble("ExerciseFrozenMargin");
                        item.RiskDegree = unpacker.GetDouble("RiskDegree");
                        item.Premium = unpacker.GetDouble("Premium");
                        item.FrozenPremium = unpacker.GetDouble("FrozenPremium");
                        item.Commission = unpacker.GetDouble("Commission");
                        item.FrozenCommission = unpacker.GetDouble("FrozenCommission");
                        item.CloseProfit = unpacker.GetDouble("CloseProfit");
                        item.PositionProfit = unpacker.GetDouble("PositionProfit");
                        item.CloseProfitByDate = unpacker.GetDouble("CloseProfitByDate");
                        item.PositionProfitByDate = unpacker.GetDouble("PositionProfitByDate");
                        item.Deposit = unpacker.GetDouble("Deposit");
                        item.Withdraw = unpacker.GetDouble("Withdraw");
                        item.FundMortgage = unpacker.GetDouble("FundMortgage");
                        item.WarrantMortgage = unpacker.GetDouble("WarrantMortgage");
                        item.FrozenBalance = unpacker.GetDouble("FrozenBalance");
                        item.UnfrozenBalance = unpacker.GetDouble("UnfrozenBalance");
                        // MoneyType is read from the row itself rather than copied from the
                        // request.
                        item.MoneyType = unpacker.GetStr("MoneyType");
                        item.HedgeRiskDegree = unpacker.GetDouble("HedgeRiskDegree");
                        reply.Result.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // The error message is stored on the reply. Rows already added before the
                    // exception stay in reply.Result.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Callers should check the reply's error state as well as its Result list.
            return reply;
        }
    }
}
