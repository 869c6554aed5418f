/*
 * Pages through margin-trading order and fill queries on a UFX server and gathers the rows into a
 * Reply. Each method returns at once with an error if ReloginRequired is set; otherwise it loops,
 * building one request per page through a packer callback, awaiting UfxFunction.Call, and reading
 * rows in an unpacker callback. The locals positionStr, pageFlag and count are captured by those
 * callbacks and read again by the loop after each call, so they carry the paging cursor and the
 * stop signals between pages. A server exception records the message on the reply and passes it to
 * DetectReloginRequired, and the loop then ends because the reply has an error.
 */
using System;
using System.Threading.Tasks;
using Bribebex.Core;
using TORREBEX.Communication;
using TORREBEX.Log;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// 融资融券委托查询
        /// </summary>
        public async Task<Reply<MarginEntrustQryResponse>> QueryMarginEntrust(MarginEntrustQryRequest request)
        {
            // An empty position string asks the server for the first page; from then on the
            // unpacker callback overwrites it with the cursor of the last row read.
            String positionStr = "";
            char pageFlag = '1';

            Reply<MarginEntrustQryResponse> reply = new Reply<MarginEntrustQryResponse>();
            // The locate number is replaced by GetFirstSegment's result before it is used, both in
            // the single-page test below and as the value sent in the request.
            request.LocateEntrustNo = GetFirstSegment(request.LocateEntrustNo);
            // No server call is made while a relogin is pending; the reply comes back carrying
            // only the error set by ReplyWithError.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // When a stock code or a locate entrust number is given, this flag makes the loop
            // break after the first page (see the check after the call), so a filtered query makes
            // exactly one round trip.
            bool isQryAllPage = !string.IsNullOrEmpty(request.StockCode) || !string.IsNullOrEmpty(request.LocateEntrustNo); //根据股票代码查询全部

            // count starts at the requested page size, so a QueryRequestNum of 0 or less skips the
            // loop and returns an empty reply with no error. After each page it holds the number
            // of rows unpacked, so a page with no rows ends the loop.
            int count = request.QueryRequestNum;
            positionStr = "";
            while (!reply.HasError && pageFlag == '1' && count >= 1) //全部查询
            {
                // Reset before the call so the unpacker callback counts only this page's rows.
                count = 0;

                // The loop reads positionStr, pageFlag and count right after this await, so it
                // relies on the callbacks having run by the time Call completes.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362821,
                    PackerHandler = (IT2Packer packer) =>
                    {
                        HeaderPacker(packer);

                        // Fields are declared first and values added afterwards in the same order.
                        // Each AddValue fills the next declared field, so the 25 declarations and
                        // the 25 values below must stay in step when either list is edited.
                        packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("cash_group_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("session_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("locate_entrust_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("entrust_reference", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("page_flag", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                        RequestPacker(packer, request);

                        // Paired with op_branch_no, so that field is sent the same BranchNo as
                        // branch_no further down.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.CashGroupProp);
                        packer.AddValue(request.SessionNo);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.LocateEntrustNo);
                        packer.AddValue(request.EntrustBs);
                        packer.AddValue(request.EntrustReference);
                        packer.AddValue(request.Exchange);
                        packer.AddValue(request.AssetProp);
                        // The cursor from the last row of the previous page; empty on the first
                        // request.
                        packer.AddValue(positionStr);
                        // Sends whatever page flag the previous page's last row left, which is '1'
                        // on the first request and on every request after it, since the loop only
                        // continues while it is '1'.
                        packer.AddValue(pageFlag);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);

                    },
                    UnPackerHandler = (IT2UnPacker unpacker) =>
                    {

                        // Reads every row of this page; only the last row's page flag and position
                        // string survive to steer the loop.
                        while (!unpacker.IsEOF)
                        {
                            // A row without a page flag counts as '1', meaning more pages may
                            // follow.
                            pageFlag = unpacker.GetChar(YjTradeApiWord.SPAGE_FLAG, '1');
                            MarginEntrustQryResponse rpt = new MarginEntrustQryResponse()
                            {

                                IsChecked = false,
                                InitDate = unpacker.GetInt(YjTradeApiWord.NINIT_DATE, 0),
                                BatchNo = unpacker.GetInt(YjTradeApiWord.NBATCH_NO, 0),
                                EntrustNo = unpacker.GetStr(YjTradeApiWord.SREPORT_NO),//1.委托合同号
                                ExchangeType = unpacker.GetStr(YjTradeApiWord.SEXCHANGE_TYPE),
                                FundAccount = unpacker.GetStr(YjTradeApiWord.SFUND_ACCOUNT),
                                StockAccount = unpacker.GetStr(YjTradeApiWord.SHOLDER_ACCOUNT, ""),
                                StockCode = unpacker.GetStr(YjTradeApiWord.SSTOCK_CODE),
                                EntrustBS = unpacker.GetChar(YjTradeApiWord.SBUY_SELL),//2.买卖方向
                                EntrustPrice = unpacker.GetDouble(YjTradeApiWord.NENTRUST_PRICE),//3.委托价格
                                EntrustAmount = unpacker.GetInt(YjTradeApiWord.NENTRUST_AMOUNT),//4.委托数量
                                BusinessAmount = unpacker.GetInt(YjTradeApiWord.NBUSINESS_AMOUNT),//5.成交数量
                                BusinessBalance = unpacker.GetDouble(YjTradeApiWord.NBUSINESS_BALANCE, 0),//6.成交金额
                                BusinessPrice = unpacker.GetDouble(YjTradeApiWord.NBUSINESS_PRICE, 0),// 成交价格
                                ReportNo = unpacker.GetInt(YjTradeApiWord.NREPORT_NO, 0),
                                ReportTime = unpacker.GetInt(YjTradeApiWord.NREPORT_TIME, 0),
                                EntrustType = unpacker.GetChar(YjTradeApiWord.SREPORT_TYPE, '0'),//8.委托类型
                                EntrustStatus = unpacker.GetChar(YjTradeApiWord.SREPORT_STATUS),//9.委托状态
                                EntrustTime = unpacker.GetInt(YjTradeApiWord.NENTRUST_TIME, 0),//10.委托时间
                                EntrustDate = unpacker.GetInt(YjTradeApiWord.SENTRUST_DATE, 0),//10.委托日期
                                EntrustProp = unpacker.GetStr(YjTradeApiWord.SENTRUST_PROP),
                                StockName = unpacker.GetStr(YjTradeApiWord.SStock_NAME, ""),
                                CancelInfo = unpacker.GetStr(YjTradeApiWord.SCANCEL_INFO),
                                CompactId = unpacker.GetStr(YjTradeApiWord.SCOMPACT_ID, ""),
                                PositionStr = unpacker.GetStr(YjTradeApiWord.SPOSITION_STR, ""),
                                WithdrawAmount = unpacker.GetInt(YjTradeApiWord.NWITHDRAW_AMOUNT, 0),
                                CashGroupProp = unpacker.GetChar(YjTradeApiWord.SCASH_GROUP_PROP, '1'),
                                CancelFlag = unpacker.GetInt(YjTradeApiWord.NCANCEL_FLAG, 0),
                                AccountCode = unpacker.GetStr(YjTradeApiWord.SCURRENCY_TYPE, ""),
                                EntrustReference = unpacker.GetStr(YjTradeApiWord.SORDER_ID,"").TrimEnd(),
                                MeetingSeq=unpacker.GetStr(YjTradeApiWord.SMEETING_SEQ,""),
                            };
                            // The contract number is rewritten by FormatMessage using the row's
                            // exchange type before it is stored or returned.
                            rpt.EntrustNo = FormatMessage(rpt.EntrustNo, rpt.ExchangeType);
                            // Updated even for rows filtered out below, so skipped rows still move
                            // the cursor forward.
                            positionStr = rpt.PositionStr;

                            // Derives an average fill price when the server gives none, for
                            // example a business balance of 10500.0 over 1000 filled gives 10.5.
                            // The amount check keeps a zero fill from dividing by zero.
                            if (rpt.BusinessPrice == 0 && rpt.BusinessAmount > 0)
                            {
                                rpt.BusinessPrice = rpt.BusinessBalance / rpt.BusinessAmount;
                            }

                            // Only rows with cancel flag 0, an entrust type other than '2' and a
                            // stock code other than "000000" reach the result. Rows that fail this
                            // still raise count, so a page can keep the loop going while adding
                            // nothing.
                            if (rpt.CancelFlag == 0 && rpt.EntrustType != '2' && rpt.StockCode != "000000")
                            {
                                reply.Result.Add(rpt);
                            }

                            //修改现金组标志
                            if (unpacker.GetChar(YjTradeApiWord.SCASH_GROUP_PROP, '\0') == '\0' && rpt.EntrustType == '7' && rpt.EntrustProp == "0")
                            {
                                rpt.CashGroupProp = '2';
                            }

                            // count rises for every row read, filtered or not.
                            unpacker.Next();
                            count++;
                        }

                    },
                    ExceptionHandler = (Exception ex) =>
                    {
                        // Setting the error makes HasError true, which ends the while loop after
                        // this call even if more pages remain.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // Stops when the last row carried no position string, or when the query is
                // filtered. If a page has no rows, positionStr keeps its old value, but count is 0
                // and the loop condition ends it.
                if (string.IsNullOrEmpty(positionStr) || isQryAllPage)
                {
                    break;
                }
            }

            return reply;
        }


        /// <summary>
        /// 融资融券成交查询
        /// </summary>
        public async Task<Reply<MarginDealQryResponse>> QueryMarginDeal(MarginDealQryRequest request)
        {
            // Same paging state as the order query: empty cursor for the first page, page flag
            // starting at '1'.
            String positionStr = "";
            char pageFlag = '1';

            Reply<MarginDealQryResponse> reply = new Reply<MarginDealQryResponse>();
            // Returns only the error from ReplyWithError, without a server call, while a relogin
            // is pending.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // A QueryRequestNum of 0 or less skips the loop and returns an empty reply. Afterwards
            // count is the row count of the last page, so an empty page ends paging.
            int count = request.QueryRequestNum;
            positionStr = "";
            while (!reply.HasError && pageFlag == '1' && count >= 1) //全部查询
            {
                count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362822,
                    PackerHandler = (IT2Packer packer) =>
                    {
                        HeaderPacker(packer);

                        // Fields here are named by YjTradeApiWord constants, and the values below
                        // fill them strictly by position: 18 declarations, 18 values. Adding or
                        // moving one side without the other shifts every later value into the
                        // wrong field.
                        packer.AddField(YjTradeApiWord.SERROR_INFO, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SERIAL_NO, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SPASSWORD, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SBRANCH_NO, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SCLIENT_ID, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SFUND_ACCOUNT, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SSERIAL0, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SSERIAL4, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SEXCHANGE_TYPE, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SSERIAL3, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SPOSITION_STR, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SCURSOR_REC_COUNT, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SSERIAL1, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SSERIAL5, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SSERIAL6, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SSERIAL2, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SCURRENCY_TYPE, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(YjTradeApiWord.SASSET_NO, T2PackerFieldType.STRING, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.Exchange);
                        packer.AddValue(request.AssetProp);
                        // Cursor from the previous page's last row. Unlike the order query, no
                        // page flag value is sent, though the page flag is still read from each
                        // returned row.
                        packer.AddValue(positionStr);
                        // Page size sent to the server; the same number only seeds count and does
                        // not cap how many rows are read back.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = (IT2UnPacker unpacker) =>
                    {

                        while (!unpacker.IsEOF)
                        {
                            // Missing page flags count as '1', so paging continues unless a row
                            // explicitly sends another value.
                            pageFlag = unpacker.GetChar(YjTradeApiWord.SPAGE_FLAG, '1');
                            MarginDealQryResponse rpt = new MarginDealQryResponse()
                            {

                                IsChecked = false,
                                SerialNo = unpacker.GetInt(YjTradeApiWord.NSERIAL_NO,0),
                                InitDate = unpacker.GetInt(YjTradeApiWord.NINIT_DATE,0),
                                ExchangeType = unpacker.GetStr(YjTradeApiWord.SEXCHANGE_TYPE,""),
                                StockAccount = unpacker.GetStr(YjTradeApiWord.SHOLDER_ACCOUNT,""),
                                StockCode = unpacker.GetStr(YjTradeApiWord.SSTOCK_CODE,""),
                                EntrustBS = unpacker.GetChar(YjTradeApiWord.SBUY_SELL,'0'),
                                BusinessPrice = unpacker.GetDouble(YjTradeApiWord.NBUSINESS_PRICE,0),
                                BusinessAmount = unpacker.GetInt(YjTradeApiWord.NBUSINESS_AMOUNT, 0),
                                BusinessTime = unpacker.GetInt(YjTradeApiWord.NBUSINESS_TIME,0),
                                RealType = unpacker.GetChar(YjTradeApiWord.SREAL_TYPE,'0'),
                                RealStatus = unpacker.GetChar(YjTradeApiWord.SREAL_STATUS,'0'),
                                BusinessTimes = unpacker.GetInt(YjTradeApiWord.NBUSINESS_TIMES,0),
                                EntrustNo = unpacker.GetStr(YjTradeApiWord.SREPORT_NO,""),
                                EntrustType = unpacker.GetChar(YjTradeApiWord.SREPORT_TYPE,'0'),
                                BusinessBalance = unpacker.GetDouble(YjTradeApiWord.NBUSINESS_BALANCE,0),
                                StockName = unpacker.GetStr(YjTradeApiWord.SStock_NAME, ""),
                                ReportNo = unpacker.GetInt(YjTradeApiWord.NREPORT_NO,0),
                                OrderId= unpacker.GetStr(YjTradeApiWord.SORDER_ID,""),
                                OrigOrderId=unpacker.GetStr(YjTradeApiWord.SORIG_ORDER_ID,""),
                                EntrustProp = unpacker.GetStr(YjTradeApiWord.SENTRUST_PROP,""),
                                BusinessNo = unpacker.GetInt(YjTradeApiWord.NBUSINESS_NO,0),
                                BusinessId = unpacker.GetStr(YjTradeApiWord.SBUSINESS_ID,""),
                                PositionStr = unpacker.GetStr(YjTradeApiWord.SPOSITION_STR,""),
                                AccountCode =unpacker.GetStr(YjTradeApiWord.SCURRENCY_TYPE,""),
                            };
                            // The entrust number is normalised by FormatMessage with the row's
                            // exchange type, as in the order query.
                            rpt.EntrustNo = FormatMessage(rpt.EntrustNo, rpt.ExchangeType);
                            // Taken from every row, including those dropped below, so the cursor
                            // always points past the last row read.
                            positionStr = rpt.PositionStr;

                            // Rows with real type '2', real status '2' or stock code "000000" are
                            // left out. No average price is derived here, so a zero BusinessPrice
                            // is returned as sent.
                            if (rpt.RealType != '2' && rpt.RealStatus != '2' && rpt.StockCode != "000000")
                            {
                                reply.Result.Add(rpt);
                            }

                            // count includes filtered rows, so a page of only dropped rows still
                            // lets the loop ask for the next page.
                            unpacker.Next();
                            count++;
                        }

                    },
                    ExceptionHandler = (Exception ex) =>
                    {
                        // Records the failure and passes the message to DetectReloginRequired;
                        // HasError then stops the loop.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // There is no single-page mode here: paging goes on until the cursor is empty, the
                // page flag is not '1', a page comes back empty or an error occurs.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            return reply;
        }
    }
}
