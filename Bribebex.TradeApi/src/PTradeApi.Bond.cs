/*
 * Sends three requests through UfxFunction, each built the same way: a header, a list of field
 * declarations, RequestPacker, and then one value per declared field in the same order. Two of the
 * methods page through query results. They call the same function number again and again, send
 * back the position string of the last row received, and append every row to one reply list until
 * a stop condition is met. The third method sends one request and stores the entrust number it
 * returns. Exception messages are recorded on the reply through SetError.
 */
using TORREBEX.Communication;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 柜台债券接口
    /// </summary>
    public partial class PTradeApi
    {
        /// <summary>
        /// 质押券查询处理函数
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        public async Task<Reply<BondImpawnQryResponse>> GetBondImpawnInfoAsync(BondImpawnQryRequest request)
        {
            // reply.Result is used as the list that collects rows from every page, so the caller
            // gets one flat list however many calls the loop makes.
            Reply<BondImpawnQryResponse> reply = new Reply<BondImpawnQryResponse>();
            // pageFlag starts at '1' so the first pass enters the loop; after that it holds the
            // flag read from the last row of each page.
            char pageFlag = '1';
            // Empty for the first request; after each page it holds the PositionStr of that page's
            // last row, which is sent as the resume point for the next request.
            var positionStr = "";
            // Seeding count with QueryRequestNum means a size of zero or less skips the loop and
            // returns an empty reply; later count holds the number of rows the last page returned.
            var count = request.QueryRequestNum;

            // Example: QueryRequestNum 50 and pages of 50, 50 and 7 rows, then 0 rows. The fourth
            // call leaves count at 0 and the loop ends with 107 rows. A short page such as the 7
            // does not stop paging by itself.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Reset before each call so that count reflects only the rows of this page.
                count = 0;
                // Each pass builds a new UfxFunction for function 362891 on SysNodeId; its lambdas
                // write into the local positionStr, pageFlag, count and reply, which is how paging
                // state carries from one call to the next.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362891,

                    PackerHandler = (packer) =>
                    {
                        HeaderPacker.Invoke(packer);

                        // Fourteen fields are declared and fourteen AddValue calls below fill them
                        // in the same order, so adding, removing or moving a field needs the
                        // matching change in the value list.
                        packer.AddField(FieldNameTable.FieldNames.Get(1690), CharDataType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(5508), CharDataType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(5540), CharDataType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(3628), CharDataType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(142), CharDataType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(2732), CharDataType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(1032), CharDataType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(94), CharDataType.String, 16000000, 4);

                        // Field 3536 is the ninth field, paired with positionStr, the ninth value;
                        // the same field number is read back as PositionStr from each row, which
                        // ties the request cursor to the response.
                        packer.AddField(FieldNameTable.FieldNames.Get(3536), CharDataType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(6116), CharDataType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(8686), CharDataType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(8712), CharDataType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(8418), CharDataType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(8440), CharDataType.String, 16000000, 4);

                        RequestPacker.Invoke(packer, request);

                        // BranchNo pairs with the first field, the Int field 1690, and
                        // OpEntrustWay with the Char field 5508; the rest follow the declaration
                        // order.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // Empty on the first page and the previous page's last PositionStr
                        // afterward.
                        packer.AddValue(positionStr);

                        // The same QueryRequestNum is sent with every page as the page size.
                        packer.AddValue(request.QueryRequestNum);

                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // mList is the reply's Result, so rows appended here build up across all
                        // pages of the loop.
                        List<BondImpawnQryResponse> mList = reply.Result;
                        // Reads rows until the unpacker reports end of data; Next at the end of
                        // each pass advances to the following row.
                        while (!unpacker.IsEOF)
                        {
                            // Read on every row, so the flag that drives the outer loop is the
                            // last row's; GetChar is given '1', the value that lets paging
                            // continue.
                            pageFlag = unpacker.GetChar(FieldNameTable.FieldNames.Get(17582), '1');
                            BondImpawnQryResponse response = new BondImpawnQryResponse
                            {
                                ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.Get(1002)),
                                PreInAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(34474)),
                                PreOutAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(34504)),
                                StockAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(4210)),
                                StockCode = unpacker.GetStr(FieldNameTable.FieldNames.Get(1712)),
                                StockName = unpacker.GetStr(FieldNameTable.FieldNames.Get(1736)),
                                StoreAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(34536)),
                                PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.Get(3536)),

                                EnableAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(6768)),

                                CsfcAssureRatio = unpacker.GetDouble(FieldNameTable.FieldNames.Get(34564)),

                                CurrentAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(7028)),
                                HoldAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(16054)),
                                StkStdAvl = unpacker.GetInt(FieldNameTable.FieldNames.Get(34602)),
                                SeatNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(8738)),
                                ShareOtd = unpacker.GetInt(FieldNameTable.FieldNames.Get(34624)),
                                ShareOtdAvl = unpacker.GetInt(FieldNameTable.FieldNames.Get(34646)),
                                MarketValue = unpacker.GetDouble(FieldNameTable.FieldNames.Get(13360)),
                            };
                            // Overwritten on every row, leaving the last row's position string as
                            // the cursor for the next request.
                            positionStr = response.PositionStr;
                            mList.Add(response);
                            unpacker.Next();
                            // Counts rows in this page only; a page with no rows leaves count at 0
                            // and ends the outer loop.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // The message is stored on the reply, and the next loop test reads
                        // reply.HasError.
                        reply.SetError(ex.Message);
                    },
                }.Call();

                // An empty position string, from a first call with no rows or a last row without
                // one, leaves no cursor to resume from, so paging stops here even if the page flag
                // is still '1'.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Holds every row collected, including rows gathered before an error was recorded.
            return reply;
        }

        /// <summary>
        /// 交易规则1077查询函数
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        public async Task<Reply<ExtfinTransinfoQyrResponse>> QueryExtfinTransinfo(ExtfinTransinfoQyrRequest request)
        {
            // Same paging scheme as the impawn query, using function 362887 and a request of
            // twenty fields.
            Reply<ExtfinTransinfoQyrResponse> reply = new Reply<ExtfinTransinfoQyrResponse>();
            // pageFlag is never reassigned in this method, so it stays '1' and paging ends only on
            // an error, a page with no rows or an empty position string.
            char pageFlag = '1';
            // As above, a QueryRequestNum below 1 returns an empty reply without any call.
            var count = request.QueryRequestNum;
            var positionStr = "";

            // Example: QueryRequestNum 100 and a first page of 30 rows gives count 30 and another
            // call; if that call returns no rows, count is 0 and the loop exits with 30 rows.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Reset so the unpacker counts only this page's rows.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362887,

                    PackerHandler = (packer) =>
                    {
                        HeaderPacker.Invoke(packer);

                        // Twenty fields declared without the 16000000 and 4 arguments used in the
                        // other two methods; the twenty AddValue calls below fill them in the same
                        // order.
                        packer.AddField(FieldNameTable.FieldNames.Get(1032), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(4210), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(1002), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(2732), CharDataType.Char);
                        packer.AddField(FieldNameTable.FieldNames.Get(94), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(31796), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(31854), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(31904), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(1712), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(1690), CharDataType.Int);
                        packer.AddField(FieldNameTable.FieldNames.Get(5508), CharDataType.Char);
                        packer.AddField(FieldNameTable.FieldNames.Get(5540), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(3628), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(142), CharDataType.String);
                        // Field 3536 is fifteenth here and pairs with positionStr, the fifteenth
                        // value.
                        packer.AddField(FieldNameTable.FieldNames.Get(3536), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(6116), CharDataType.Int);
                        packer.AddField(FieldNameTable.FieldNames.Get(8686), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(8712), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(8418), CharDataType.String);
                        packer.AddField(FieldNameTable.FieldNames.Get(8440), CharDataType.String);
                        RequestPacker.Invoke(packer, request);

                        // FundAccount comes first, matching field 1032; the order differs from the
                        // impawn query, where BranchNo leads.
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.StockAccount);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.OppoAgency);
                        packer.AddValue(request.OppoBondInvestorType);
                        packer.AddValue(request.OppoBondInvestorId);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);

                        // The position string is empty on the first call and holds the last row's
                        // value on later calls.
                        packer.AddValue(positionStr);
                        // Sent unchanged with every page as the page size.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Rows from every page are appended to the same reply.Result list.
                        List<ExtfinTransinfoQyrResponse> mList = reply.Result;
                        while (!unpacker.IsEOF)
                        {
                            // No page flag is read from these rows; only PositionStr, field 3536,
                            // feeds the paging cursor.
                            ExtfinTransinfoQyrResponse response = new ExtfinTransinfoQyrResponse
                            {
                                InitDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(1356)),                             //	0	初始日期
                                FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(1032)),                         //	1	资金账号
                                ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.Get(1002)),                        //	2	交易市场
                                StockAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(4210)),                        //	3	证券帐号
                                OppoAgency = unpacker.GetStr(FieldNameTable.FieldNames.Get(31796)),                         //	4	对手券商代码
                                OppoTraderId = unpacker.GetStr(FieldNameTable.FieldNames.Get(31822)),                       //	5	对手交易员号
                                OppoBondInvestorType = unpacker.GetStr(FieldNameTable.FieldNames.Get(31854)),               //	6	对手债券投资者类型
                                OppoBondInvestorId = unpacker.GetStr(FieldNameTable.FieldNames.Get(31904)),                 //	7	对手债券投资者ID
                                Remark = unpacker.GetStr(FieldNameTable.FieldNames.Get(3612)),                              //	8	备注
                                AgencyNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(11972)),                           //	9	委托编号
                                BackBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(33176)),                     //	10	回购期满应收回金额
                                BondInvestorId = unpacker.GetStr(FieldNameTable.FieldNames.Get(32794)),                     //	11	投资者ID
                                BondInvestorType = unpacker.GetStr(FieldNameTable.FieldNames.Get(33204)),                   //	12	债券投资者类型
                                DateBack = unpacker.GetInt(FieldNameTable.FieldNames.Get(28978)),                            //	13	期满返回日/购回日期
                                EntrustBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(9556)),                   //	14	委托金额
                                ExpireYearRate = unpacker.GetDouble(FieldNameTable.FieldNames.Get(31704)),                  //	15	期满年利率/申报利率
                                BranchNo = unpacker.GetInt(FieldNameTable.FieldNames.Get(1690)),                             //	16	分支机构代码
                                TraderId = unpacker.GetStr(FieldNameTable.FieldNames.Get(32830)),                           //	17	交易员
                                PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.Get(3536)),                         //	18	定位串
                                EntrustDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(3222)),                          //	19	委托日期
                                OrigReportID = unpacker.GetStr(FieldNameTable.FieldNames.Get(32916)),                       //	20	原始申报编号
                                BrpInvestorName = unpacker.GetStr(FieldNameTable.FieldNames.Get(32710)),                    //	21	投资者名称
                                OppoBrpInvestorName = unpacker.GetStr(FieldNameTable.FieldNames.Get(31950)),                //	22	对手投资者名称
                                BackTerm = unpacker.GetInt(FieldNameTable.FieldNames.Get(32772)),                            //	23	期满回/购回期限（新标原回购期限)
                                CompactTerm = unpacker.GetInt(FieldNameTable.FieldNames.Get(33310)),                         //	24	约定回购期限
                                EntrustProp = unpacker.GetStr(FieldNameTable.FieldNames.Get(1328)),                         //	25	委托属性
                                ImpawnstockCount = unpacker.GetInt(FieldNameTable.FieldNames.Get(33338)),                    //	26	质押券数量
                                OrderID = unpacker.GetStr(FieldNameTable.FieldNames.Get(1790)),                             //	27	订单编号
                                ReportID = unpacker.GetStr(FieldNameTable.FieldNames.Get(33540)),                           //	28	申报编号
                                SeatNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(8738)),                              //	29	上海席位编号
                                TprtransStatus = unpacker.GetChar(FieldNameTable.FieldNames.Get(32996), '0'),               //	30	交易申报状态
                                TradeID = unpacker.GetStr(FieldNameTable.FieldNames.Get(33562)),                            //	31	成交编号
                                TrdsubType = unpacker.GetStr(FieldNameTable.FieldNames.Get(33582)),                         //	32	交易子类型
                                ExecId = unpacker.GetStr(FieldNameTable.FieldNames.Get(32978))                              //	33	成交ID
                            };
                            // The last row of the page leaves its position string as the cursor
                            // for the next call.
                            positionStr = response.PositionStr;
                            mList.Add(response);
                            unpacker.Next();
                            // A page with no rows leaves count at 0, which ends the outer loop.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // The message is stored on the reply, which the loop test checks through
                        // HasError.
                        reply.SetError(ex.Message);
                    },
                }.Call();

                // With no position string there is nothing to resume from, so the loop stops.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Holds every row from every page that was read.
            return reply;
        }

        /// <summary>
        /// 证券封闭式基金份额认购申请函数
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns></returns>
        public async Task<Reply<InsideFundSubcribeResponse>> InsideFundSubcribe(InsideFundSubcribeRequest request)
        {
            // A single call with no paging: the reply carries one Response instead of a list of
            // rows.
            Reply<InsideFundSubcribeResponse> reply = new Reply<InsideFundSubcribeResponse>();
            // Computed from the request's exchange type before the request is built; this value,
            // not a field of the request object, fills the eleventh slot, field 4210.
            var stockAccount = GetStockAccount(request.ExchangeType);
            // Function 362204 is called once; no loop retries or pages it.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362204,

                PackerHandler = (packer) =>
                {
                    HeaderPacker.Invoke(packer);

                    // Nineteen fields and nineteen values in the same order; here field 1690 is
                    // third, matching BranchNo as the third value.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), CharDataType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), CharDataType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), CharDataType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1328), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1712), CharDataType.String, 16000000, 4);
                    // Fields 456 (Int) and 488 (Double) are thirteenth and fourteenth and pair
                    // with EntrustAmount and EntrustPrice.
                    packer.AddField(FieldNameTable.FieldNames.Get(456), CharDataType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(488), CharDataType.Double, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), CharDataType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), CharDataType.String, 16000000, 4);
                    // Field 8936, declared last, pairs with PtEntrustSrc, the last value.
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), CharDataType.Int, 16000000, 4);

                    RequestPacker.Invoke(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);

                    packer.AddValue(request.EntrustProp);
                    // The stock account looked up from the exchange type is sent here.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Only the entrust number is taken from the response, through
                    // ExtractEntrustNo, with no loop over rows.
                    reply.Response.EntrustNo = ExtractEntrustNo(unpacker);
                },
                ExceptionHandler = (ex) =>
                {
                    // The message is recorded on the reply.
                    reply.SetError(ex.Message);
                },
            }.Call();
            // After a failed call the reply carries the error message, and this method never sets
            // Response.EntrustNo.
            return reply;
        }
    }
}
