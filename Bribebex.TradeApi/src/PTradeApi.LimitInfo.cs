/*
 * Fetches two paged record sets from a back-end trade service through UfxFunction calls: limit
 * info rows and margin quota adjustment rows. Both methods follow the same loop. They return at
 * once when a relogin is pending. Otherwise each pass packs a request that carries a position
 * cursor, unpacks every returned row into a response object added to one shared Reply, and sends
 * the last row's position string back as the cursor on the next pass. Paging stops on an error, an
 * empty page, a page flag other than '1', or an empty cursor.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// 查询股份限制信息
        /// </summary>
        public async Task<Reply<LimitInfoQryResponse>> QueryLimitInfo(LimitInfoQryRequest request)
        {
            // One Reply collects the rows from every page, so a caller gets all pages in a single
            // result.
            var reply = new Reply<LimitInfoQryResponse>();
            // While a relogin is pending, no request is sent and the reply carries only the error
            // that ReplyWithError sets.
            if (ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }

            // Seeding the counter with the requested page size means a QueryRequestNum of zero or
            // less skips the loop and returns an empty reply without any call.
            int reqCount = request.QueryRequestNum;
            // Starting the flag at '1' lets the first pass run. After that, the flag holds the
            // value read from the last row of the latest page.
            char pageFlag = '1';
            // An empty cursor asks for the first page. Later passes send the position string of
            // the previous page's last row.
            string positionStr = "";
            // Example: with QueryRequestNum 50, a first page of 50 rows whose last row has
            // pageflag '1' and a non-empty position_str leads to a second call. A second page of
            // 20 rows whose last row has pageflag '0' ends the loop with 70 rows in the reply.
            while (!reply.HasError && pageFlag == '1' && reqCount >= 1)
            {
                // The counter is reset so that it counts only this page's rows. An empty page
                // leaves it at 0, and the loop stops.
                reqCount = 0;
                // The handlers below run as part of this awaited call, so pageFlag, positionStr
                // and reqCount are already updated when the checks after it run.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362893,
                    PackerHandler = (packer) =>
                    {
                        // Field declarations and values are matched by position. The AddValue
                        // sequence after RequestPacker must therefore stay in the same order and
                        // count as the AddField sequence that follows HeaderPacker.
                        HeaderPacker.Invoke(packer);
                        packer.AddField("Handle", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.region, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.stackid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.usertoken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.subflag, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.requestnum, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.clitid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.termver, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.clientip, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.clientmac, T2PackerFieldType.String, 16000000, 4);

                        // The fifteen values below line up one-to-one with the fifteen fields
                        // declared above.
                        RequestPacker.Invoke(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // This is the paging cursor: empty on the first pass, then the position
                        // string of the last row received.
                        packer.AddValue(positionStr);
                        // Every page asks for the same row count that the caller requested.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Each row is read in turn until the unpacker reports no more rows. The
                        // loop body calls Next itself at its end.
                        while (!unpacker.IsEOF)
                        {
                            // The flag is overwritten on every row, so only the last row's value
                            // decides whether another page is requested. A missing field reads as
                            // '1'.
                            pageFlag = unpacker.GetChar("pageflag", '1');

                            var response = new LimitInfoQryResponse
                            {
                                BranchNo = unpacker.GetInt("branch_no"),
                                ClientId = unpacker.GetStr("client_id"),
                                FundAccount = unpacker.GetStr("fund_account"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                StockAccount = unpacker.GetStr("stock_account"),
                                StockCode = unpacker.GetStr("stock_code"),
                                StockName = unpacker.GetStr("stock_name"),
                                CurrentAmount = unpacker.GetInt("current_amount"),
                                FrozenAmount = unpacker.GetInt("frozen_amount"),
                                FrozenAmountToday = unpacker.GetInt("frozen_amount_today"),
                                EnableAmount = unpacker.GetInt("enable_amount"),
                                MarketValue = unpacker.GetDouble("market_value"),
                                PositionStr = unpacker.GetStr("position_str")
                            };

                            // Keeping the last row's position string supplies the cursor for the
                            // next page.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            // This count is what the outer loop tests with reqCount >= 1.
                            reqCount++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Setting the error makes HasError true and ends paging. Rows added from
                        // earlier pages stay in reply.Result.
                        reply.SetError(ex.Message);
                        // The failure message is passed on so that ReloginRequired can be updated
                        // for later calls.
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty cursor after the call also covers a first page that returned no rows,
                // since positionStr is still the initial empty string.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // The reply holds every collected row, and any error text if a call failed part way
            // through.
            return reply;
        }

        /// <summary>
        /// 授信额度查询
        /// </summary>
        public async Task<Reply<MarginQuoteAdjustQryResponse>> QueryMarginQuoteAdjust(MarginQuoteAdjustQryRequest request)
        {
            // Follows the same paging scheme as QueryLimitInfo, but with a different function
            // number and response row layout.
            var reply = new Reply<MarginQuoteAdjustQryResponse>();
            if (ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }

            // A QueryRequestNum of zero or less returns an empty reply without any call.
            int reqCount = request.QueryRequestNum;
            char pageFlag = '1';
            string positionStr = "";
            // Paging goes on only while no error has been set, the last row's page flag is '1',
            // and the previous page returned at least one row.
            while (!reply.HasError && pageFlag == '1' && reqCount >= 1)
            {
                reqCount = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362711,
                    PackerHandler = (packer) =>
                    {
                        // The header, the field list and the value order here are the same as in
                        // QueryLimitInfo. As there, values are matched to fields by position.
                        HeaderPacker.Invoke(packer);
                        packer.AddField("Handle", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.region, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.stackid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.usertoken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.subflag, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.requestnum, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.clitid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.termver, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.clientip, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.clientmac, T2PackerFieldType.String, 16000000, 4);

                        RequestPacker.Invoke(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // The cursor carries the position string of the last row from the previous
                        // page, or an empty string on the first pass.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Only the last row's pageflag survives the loop, and a missing field
                            // counts as '1'.
                            pageFlag = unpacker.GetChar("pageflag", '1');

                            var response = new MarginQuoteAdjustQryResponse
                            {
                                FundAccount = unpacker.GetStr("fund_account"),
                                CrquotaStatus = unpacker.GetStr("crquota_status"),
                                PositionStr = unpacker.GetStr("position_str"),
                                CrquotaType = unpacker.GetStr("crquota_type"),
                                FinApplyQuota = unpacker.GetDouble("fin_apply_quota"),
                                FinAuditQuota = unpacker.GetDouble("fin_audit_quota"),
                                FinCreditQuota = unpacker.GetDouble("fin_credit_quota"),
                                InitDate = unpacker.GetInt("init_date"),
                                Remark = unpacker.GetStr("remark"),
                                SerialNo = unpacker.GetStr("serial_no"),
                                SloApplyQuota = unpacker.GetDouble("slo_apply_quota"),
                                SloAuditQuota = unpacker.GetDouble("slo_audit_quota"),
                                SloCreditQuota = unpacker.GetDouble("slo_credit_quota"),
                                TotalApplyQuota = unpacker.GetDouble("total_apply_quota"),
                                TotalAuditQuota = unpacker.GetDouble("total_audit_quota"),
                                TotalCreditQuota = unpacker.GetDouble("total_credit_quota"),
                                ValidDate = unpacker.GetInt("valid_date"),
                            };

                            // The last row's position string becomes the cursor for the next
                            // request.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            reqCount++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // The error stops the outer loop, and DetectReloginRequired then inspects
                        // the same message.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty cursor ends paging even when the page flag is still '1'.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // Rows from every page fetched before any failure are returned together.
            return reply;
        }
    }
}
