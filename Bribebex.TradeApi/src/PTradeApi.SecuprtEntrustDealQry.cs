/*
 * Runs two paged queries through UfxFunction calls: entrust rows from function 362812 and deal
 * rows from function 362813, each gathered into one Reply. Each method returns an error reply at
 * once if ReloginRequired is set. Otherwise it loops. Each pass packs the request fields plus the
 * current position string, awaits Call, and lets the unpacker handler turn each returned row into
 * a response object. The last row's position_str becomes the cursor for the next call, so the
 * calls must run one after another. Paging stops on an empty page, an empty cursor, or an error
 * set by the exception handler, which also passes the message to DetectReloginRequired.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using Bribebex.Core;
using Bribebex.Debug;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Collects every page of entrust rows into one reply. Each pass sends the position string
        /// taken from the last row of the previous page.
        /// </summary>
        public async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(SecuprtEntrustQryRequest request)
        {
            var reply = new Reply<SecuprtEntrustQryResponse>();
            // A pending relogin stops the query before any call. The reply carries the error from
            // ReplyWithError and has no rows.
            if (this.ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }
            // Starts at '1' so the first pass runs. After that, each unpacked row overwrites it
            // with that row's page_flag, or '1' if the field is missing, so the last row of a page
            // decides whether paging goes on.
            char pageFlag = '1';

            // Seeding count with the requested page size lets the loop run once. If
            // QueryRequestNum is zero or negative, no call is made and the reply comes back empty.
            int count = request.QueryRequestNum;
            // An empty cursor asks for the first page. Later passes carry the last row's
            // position_str.
            string positionStr = "";
            // Example: with QueryRequestNum 50, a first page of 50 rows sets count to 50 and a
            // second call follows. A second page of 12 rows still allows a third call. A third
            // page of 0 rows leaves count at 0 and ends the loop.
            while (count >= 1 && pageFlag == '1' && !reply.HasError)
            {
                // Reset before each call so that count holds only the number of rows this page
                // returned.
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362812,
                    PackerHandler = packer =>
                    {
                        // One field for each value below, in their order (the fields of the deal query, 362813).
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR);
                        packer.AddField("op_station", T2PackerFieldType.STRING);
                        packer.AddField("branch_no", T2PackerFieldType.INT32);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                        packer.AddField("client_id", T2PackerFieldType.STRING);
                        packer.AddField("fund_account", T2PackerFieldType.STRING);
                        packer.AddField("password", T2PackerFieldType.STRING);
                        packer.AddField("user_token", T2PackerFieldType.STRING);
                        packer.AddField("position_str", T2PackerFieldType.STRING);
                        packer.AddField("request_num", T2PackerFieldType.INT32);
                        packer.AddField("en_entrust_prop", T2PackerFieldType.STRING);
                        packer.AddField("client_guid", T2PackerFieldType.STRING);
                        packer.AddField("client_info", T2PackerFieldType.STRING);
                        packer.AddField("client_ip", T2PackerFieldType.STRING);
                        packer.AddField("client_mac", T2PackerFieldType.STRING);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // The cursor from the previous page, which the service uses to continue
                        // after the last row already received.
                        packer.AddValue(positionStr);
                        // The same page size is sent on every pass. The loop does not shrink it as
                        // rows accumulate.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.EnEntrustProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of the page, advancing with Next until the unpacker
                        // reports end of data.
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("page_flag", '1');
                            var data = new SecuprtEntrustQryResponse
                            {
                                BusinessAmount = unpacker.GetInt("business_amount", 0),
                                BusinessBalance = unpacker.GetDouble("business_balance", 0),
                                EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                                EntrustBS = unpacker.GetChar("entrust_bs", '0'),
                                EntrustNo = unpacker.GetStr("entrust_no", ""),
                                EntrustPrice = unpacker.GetDouble("entrust_price", 0),
                                EntrustProp = unpacker.GetStr("entrust_prop", ""),
                                EntrustStatus = unpacker.GetChar("entrust_status", '0'),
                                EntrustType = unpacker.GetChar("entrust_type", '0'),
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                FundAccount = unpacker.GetStr("fund_account", ""),
                                InitDate = unpacker.GetInt("init_date", 0),
                                RelationName = unpacker.GetStr("relation_name", ""),
                                RelationTel = unpacker.GetStr("relation_tel", ""),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                BusinessPrice = unpacker.GetDouble("business_price", 0),
                                WithdrawAmount = unpacker.GetInt("withdraw_amount", 0),
                                BranchNo = unpacker.GetInt("branch_no", 0),
                                ReportTime = unpacker.GetInt("report_time", 0),
                                SettleType = unpacker.GetStr("settle_type", ""),
                                CancelInfo = unpacker.GetStr("cancel_info", ""),
                                ExpireYearRate = unpacker.GetDouble("expire_year_rate", 0),
                                CbpconferId = unpacker.GetStr("cbp_conferid", "")
                            };

                            // When cancel_info is empty, the memo column fills it instead.
                            if (string.IsNullOrEmpty(data.CancelInfo))
                            {
                                data.CancelInfo = unpacker.GetStr("memo", "");
                            }
                            // The raw entrust number is passed through FormatMessage together with
                            // the exchange type before it is stored.
                            data.EntrustNo = this.FormatMessage(data.EntrustNo, data.ExchangeType);
                            // If the result set has no report_time column, operator_date is used
                            // for EntrustTime. Otherwise EntrustTime repeats the report_time value
                            // already put in ReportTime.
                            data.EntrustTime = unpacker.FindColIndex("report_time") == -1 ? unpacker.GetInt("operator_date", 0) : unpacker.GetInt("report_time", 0);
                            // Overwritten on every row, so after the page it holds the last row's
                            // position, which becomes the cursor for the next call.
                            positionStr = data.PositionStr;
                            reply.Result.Add(data);
                            unpacker.Next();
                            // Counts the rows of this page. Zero rows end the outer loop.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error makes HasError true, which stops the loop at its next
                        // check. Rows already added stay in the reply.
                        reply.SetError(ex.Message);
                        this.DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // An empty position string from the last row means there is no cursor to continue
                // from, so paging ends even if the page was full.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }

        /// <summary>
        /// Pages through deal rows the same way as the entrust query, with function 362813. It also
        /// runs HeaderPacker and RequestPacker inside the packer handler and drops some rows before
        /// they reach the reply.
        /// </summary>
        public async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(SecuprtDealQryRequest request)
        {
            var reply = new Reply<SecuprtDealQryResponse>();
            // As in the entrust query, a pending relogin returns an error reply without calling
            // the service.
            if (this.ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }


            char PageFlag = '1';

            // A page size below one means no call is made and an empty reply is returned.
            int count = request.QueryRequestNum;
            string positionStr = "";

            while (count >= 1 && PageFlag == '1' && !reply.HasError)
            {
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362813,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker runs before the field list, and RequestPacker runs between
                        // the field list and the values. Their position in the packing order is
                        // kept as it stands.
                        HeaderPacker(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR);
                        packer.AddField("op_station", T2PackerFieldType.STRING);
                        packer.AddField("branch_no", T2PackerFieldType.INT32);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                        packer.AddField("client_id", T2PackerFieldType.STRING);
                        packer.AddField("fund_account", T2PackerFieldType.STRING);
                        packer.AddField("password", T2PackerFieldType.STRING);
                        packer.AddField("user_token", T2PackerFieldType.STRING);
                        packer.AddField("position_str", T2PackerFieldType.STRING);
                        packer.AddField("request_num", T2PackerFieldType.INT32);
                        packer.AddField("en_entrust_prop", T2PackerFieldType.STRING);
                        packer.AddField("client_guid", T2PackerFieldType.STRING);
                        packer.AddField("client_info", T2PackerFieldType.STRING);
                        packer.AddField("client_ip", T2PackerFieldType.STRING);
                        packer.AddField("client_mac", T2PackerFieldType.STRING);
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // The cursor from the previous page. It is empty on the first pass.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.EnEntrustProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },

                    UnPackerHandler = unpacker =>
                    {
                        // Converts each row of the current page until the unpacker reaches end of
                        // data.
                        while (!unpacker.IsEOF)
                        {
                            var data = new SecuprtDealQryResponse
                            {
                                InitDate = unpacker.GetInt("init_date", 0),
                                BusinessId = unpacker.GetStr("business_id", ""),   //成交编号
                                CbpBusinessId = unpacker.GetStr("cbp_businessid", ""),   //成交编号                                
                                EntrustNo = unpacker.GetStr("entrust_no", ""),   //合同序号
                                FundAccount = unpacker.GetStr("fund_account", ""),
                                ExchangeType = unpacker.GetStr("exchange_type", ""),//交易类型
                                StockAccount = unpacker.GetStr("stock_account", ""),//交易账号
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                EntrustBS = unpacker.GetChar("entrust_bs", '0'),
                                EntrustType = unpacker.GetChar("entrust_type", '0'),
                                EntrustProp = unpacker.GetStr("entrust_prop", ""),
                                EntrustPrice = unpacker.GetDouble("entrust_price", 0),
                                EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                                BusinessPrice = unpacker.GetDouble("business_price", 0),
                                BusinessAmount = unpacker.GetInt("business_amount", 0),
                                RealType = unpacker.GetChar("real_type", '0'),
                                RealStatus = unpacker.GetChar("real_status", '0'),
                                BusinessBalance = unpacker.GetDouble("business_balance", 0),
                                BusinessTime = unpacker.GetInt("business_time", 0),
                                OppoAgency = unpacker.GetStr("oppo_aggency", ""),
                                OppoTraderId = unpacker.GetStr("oppo_trader_id", ""),
                                OppoBondInvestorType = unpacker.GetStr("bp_investorid_type", ""),
                                OppoBondInvestorId = unpacker.GetStr("bp_investorid", ""),
                                OppoBrpInvestorName = unpacker.GetStr("brp_investor_name", ""),
                                RepurchaseDate = unpacker.GetInt("repurchase_date", 0),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                ExpireYearRate = unpacker.GetDouble("expire_year_rate", 0)
                            };
                            // The entrust number is passed through FormatMessage with the exchange
                            // type, as in the entrust query.
                            data.EntrustNo = this.FormatMessage(data.EntrustNo, data.ExchangeType);
                            // The cursor is taken before the filter below, so a page whose last
                            // row is filtered out still moves paging forward.
                            positionStr = data.PositionStr;

                            // A blank business_id, even one made only of spaces, is replaced by
                            // cbp_businessid.
                            if (string.IsNullOrEmpty(data.BusinessId.Trim()))
                            {
                                data.BusinessId = data.CbpBusinessId;
                            }
                            // A row is kept only when neither real_type nor real_status is '2'.
                            // For example, real_type '0' with real_status '2' is skipped.
                            if (data.RealType != '2' && data.RealStatus != '2')
                            {
                                reply.Result.Add(data);
                            }
                            unpacker.Next();
                            // Filtered rows still count. A page whose rows were all filtered out
                            // therefore keeps the loop going, while a page with no rows at all
                            // stops it.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Records the failure so the loop ends, and lets DetectReloginRequired
                        // inspect the message, which can make later calls return early.
                        reply.SetError(ex.Message);
                        this.DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // Stops paging once the last row of a page carries no position string.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }
    }
}
