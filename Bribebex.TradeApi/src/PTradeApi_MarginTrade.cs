/*
 * Runs two asynchronous queries against a UFX service node: each builds a request packet by
 * declaring fields and then appending values in the same order, sends it with UfxFunction.Call,
 * and turns every returned row into a response object collected in a Reply. The debt-change
 * history query pages through results. Each round sends the position string taken from the
 * previous page's last row, and the loop stops on an error, a page-end flag other than '1', an
 * empty page, or an empty position string. The shareholder quota query makes a single call.
 * Exceptions passed to ExceptionHandler are stored on the reply with SetError, so callers check
 * HasError.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// 融资融券负债变动历史查询
        /// </summary>
        public async Task<Reply<MarginDebtsChangeHisQryResponse>> QueryMarginHisDebtsChange(MarginDebtsChangeHisQryRequest request)
        {
            // Starts at '1' so the first request is always attempted. After that it holds the flag
            // from the last row unpacked, and that flag decides whether another page is fetched.
            char req_Page_end = '1';
            var reply = new Reply<MarginDebtsChangeHisQryResponse>();
            // If QueryRequestNum is zero or negative the loop never runs and an empty reply is
            // returned. Inside the loop this variable is reused as a count of rows received on the
            // current page.
            int req_Request_Num = request.QueryRequestNum;
            // Empty for the first page. After each page it holds the PositionStr of that page's
            // last row, which tells the server where to resume.
            string req_Position_Str = "";
            // Continues only while no error has been recorded, the last row's page-end flag is
            // '1', and the previous page returned at least one row.
            while (!reply.HasError && req_Page_end == '1' && (req_Request_Num >= 1))
            {
                // Reset before each call so that a page with no rows leaves it at 0 and ends the
                // loop.
                req_Request_Num = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362987,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker runs before the field declarations, and RequestPacker runs
                        // after them and before the values. All three handlers share the same
                        // packer.
                        HeaderPacker(packer);
                        // The 19 AddField calls here pair by position with the 19 AddValue calls
                        // below. Adding, removing or reordering a field means changing both lists
                        // at the same index and keeping the declared type compatible with the
                        // value.
                        packer.AddField(FieldNameTable.FieldNames.Get(15346), T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(3536), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(6116), T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(6448), T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.Get(6472), T2PackerFieldType.INT, 16000000, 4);
                        RequestPacker(packer, request);
                        // BranchNo is sent twice, once in the first field position and once in the
                        // fourth, following the declaration order above.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // Sends the resume position for this page. It is empty on the first
                        // request and is the previous page's last PositionStr afterwards.
                        packer.AddValue(req_Position_Str);
                        // The page size sent is always the caller's QueryRequestNum, not the
                        // per-page row counter.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads rows until EOF and builds one response object per row. Absent
                        // fields fall back to the defaults given, 0, 0d or "".
                        while (!unpacker.IsEOF)
                        {
                            // Read from every row with a default of '1', so only the last row's
                            // value reaches the loop condition. A row without the field keeps
                            // paging going.
                            req_Page_end = unpacker.GetChar(FieldNameTable.FieldNames.Get(17582), '1');
                            MarginDebtsChangeHisQryResponse response = new MarginDebtsChangeHisQryResponse()
                            {
                                CompactId = unpacker.GetStr(FieldNameTable.FieldNames.Get(10052), ""),
                                FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(1032)),
                                StockAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(4210), ""),
                                ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.Get(1002), ""),
                                StockCode = unpacker.GetStr(FieldNameTable.FieldNames.Get(1712), ""),
                                EntrustDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(3222), 0),
                                EntrustTime = unpacker.GetInt(FieldNameTable.FieldNames.Get(584), 0),
                                EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(346), ""),
                                PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.Get(3536), ""),
                                Remark = unpacker.GetStr(FieldNameTable.FieldNames.Get(41990), ""),
                                ReserveBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42000), 0d),
                                RecordCount = unpacker.GetInt(FieldNameTable.FieldNames.Get(42010), 0),
                                InterestAmount = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42022), 0d),
                                Memo = unpacker.GetStr(FieldNameTable.FieldNames.Get(42034), ""),
                                OperatorCode = unpacker.GetStr(FieldNameTable.FieldNames.Get(42044), ""),
                                Channel = unpacker.GetStr(FieldNameTable.FieldNames.Get(42054), ""),
                                Quantity = unpacker.GetInt(FieldNameTable.FieldNames.Get(42066), 0),
                                Price = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42076), 0d),
                                DebtAmount = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42086), 0d),
                                DebtInterest = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42098), 0d),
                                ContractNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(42110), ""),
                                BranchNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(42122), ""),
                                Fee = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42134), 0d),
                                SerialNo = unpacker.GetInt(FieldNameTable.FieldNames.Get(42146), 0),
                                PrincipalBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42156), 0d),
                                RemainingBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42168), 0d),
                                AccruedInterest = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42180), 0d),
                                OutstandingInterest = unpacker.GetDouble(FieldNameTable.FieldNames.Get(42192), 0d)
                            };
                            // Overwritten per row, so after the page it holds the last row's
                            // position, which the next request uses.
                            req_Position_Str = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            // Counts rows on this page. It stays 0 if the server returned nothing,
                            // which stops the loop.
                            req_Request_Num++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
                // Ends paging when the last row carried no position string. Example: page size 50;
                // page one returns 50 rows ending in position "A" with flag '1', so page two is
                // requested with "A"; page two returns 20 rows with flag '0', so the loop ends and
                // the reply holds 70 rows.
                if (string.IsNullOrEmpty(req_Position_Str)) break;
            }
            // The result holds rows from every page fetched. If a later call failed, rows from
            // earlier pages remain alongside the error.
            return reply;
        }

        /// <summary>
        /// 限售股东额度查询
        /// </summary>
        public async Task<Reply<LimitShareHolderQuoteQryResponse>> QueryLimitShareHolderQuote(LimitShareHolderQuoteQryRequest request)
        {
            // Single request with no paging, so the result holds only the rows returned by that
            // one call.
            var reply = new Reply<LimitShareHolderQuoteQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362892,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // The 12 declared fields pair by position with the 12 AddValue calls below.
                    // The order differs from the history query, for example OpEntrustWay is first
                    // here while BranchNo is first there.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);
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
                },
                UnPackerHandler = unpacker =>
                {
                    // Each row becomes one response, with absent fields defaulting to 0 or "".
                    // Unlike the history query, no paging field is read here.
                    while (!unpacker.IsEOF)
                    {
                        LimitShareHolderQuoteQryResponse response = new LimitShareHolderQuoteQryResponse()
                        {
                            InitDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(1356), 0),
                            ClientId = unpacker.GetStr(FieldNameTable.FieldNames.Get(3628), ""),
                            BranchNo = unpacker.GetInt(FieldNameTable.FieldNames.Get(1690), 0),
                            FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(1032), ""),
                            ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.Get(1002), ""),
                            StockAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(4210), ""),
                            StockCode = unpacker.GetStr(FieldNameTable.FieldNames.Get(1712), ""),
                            SeatNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(8738), ""),
                            CurrentAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(7028), 0),
                            EnableAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(6768), 0),
                            EnableAmount1 = unpacker.GetInt(FieldNameTable.FieldNames.Get(42204), 0),
                            EnableAmount2 = unpacker.GetInt(FieldNameTable.FieldNames.Get(42236), 0),
                            EnableAmount3 = unpacker.GetInt(FieldNameTable.FieldNames.Get(42268), 0)
                        };
                        reply.Result.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            // On failure the reply carries the message set by ExceptionHandler, along with any
            // rows added before the error was reported.
            return reply;
        }
    }
}
