/*
 * Runs two queries on UFTApi: one for the day's orders and one for the day's deals. Each builds a
 * UfxFunction with three handlers: the packer handler writes request fields, the unpacker handler
 * turns each returned row into a response item, and the exception handler records the error
 * message. Both methods create a Reply, await function.Call(), and return that same Reply, so rows
 * and errors reach the caller only through the object the handlers write into. Response column
 * names come from FieldName, which looks up a numeric id in FieldNameTable.FieldNames.
 */
using System;
using TORREBEX.Communication;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi {
    public partial class UFTApi : ISecuApi, ITradeApi {
        /// <summary>
        /// Turns a numeric id into the column name the unpacker reads; both queries use it, so an
        /// id such as 1002 or 1712 reads the same column in each.
        /// </summary>
        private static string FieldName(int id) {
            return FieldNameTable.FieldNames.yqHGJ2SXdjj(id);
        }

        /// <summary>
        /// 当日委托查询
        /// </summary>
        public async Task<Reply<EntrustQryResponse>> EntrustQryAsync(EntrustQryRequest request) {
            // The handlers below close over this reply: the unpacker appends rows to its Result
            // and the exception handler records an error on it.
            var reply = new Reply<EntrustQryResponse>();

            var function = new UfxFunction {
                FunctionNo = UFTFunctionKey.FUNC_SECU_ENTRUST_QRY,
                PackerHandler = packer => {
                    // Declares thirteen request fields, and the AddValue calls below supply one
                    // value each in the same order; adding, removing or reordering a field means
                    // changing both lists together so each value stays with its field.
                    packer.AddField("user_token", T2PackerFieldType.String, UfxConst.MaxStringLength, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, UfxConst.MaxStringLength, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, UfxConst.MaxStringLength, 4);
                    packer.AddField("branch_no", T2PackerFieldType.String, UfxConst.MaxStringLength, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, UfxConst.MaxStringLength, 4);
                    // query_direction, report_no and request_num are declared Int32; every other
                    // field here is String.
                    packer.AddField("query_direction", T2PackerFieldType.Int32, UfxConst.MaxStringLength, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, UfxConst.MaxStringLength, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String,  UfxConst.MaxStringLength, 4);
                    packer.AddField("password", T2PackerFieldType.String,  UfxConst.MaxStringLength, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String,  UfxConst.MaxStringLength, 4);
                    packer.AddField("report_no", T2PackerFieldType.Int32, UfxConst.MaxStringLength, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, UfxConst.MaxStringLength, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int32, UfxConst.MaxStringLength, 4);

                    packer.AddValue(request.UserToken);
                    // op_entrust_way is always sent as the literal "0", and op_station comes from
                    // Const.OpStation, so neither value is taken from the request.
                    packer.AddValue("0");
                    packer.AddValue(Const.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.QueryDirection);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ReportNo);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = unpacker => {
                    // Reads one row per pass until IsEOF; the unpacker.Next() call at the end of
                    // the body advances the cursor, and without it the loop would keep reading the
                    // same row.
                    while (!unpacker.IsEOF) {
                        // IsChecked starts false for every row read. BusinessBalance is not read
                        // from a column of its own but computed as price times amount, from the
                        // same ids as BusinessPrice and BusinessAmount: a price of 10.5 and an
                        // amount of 300 give 3150. MeetingSeq is the only read here that passes a
                        // second argument, an empty string.
                        var item = new EntrustQryResponse {
                            IsChecked = false,
                            ExchangeType = unpacker.GetStr(FieldName(1002)),
                            FundAccount = unpacker.GetStr(FieldName(1032)),
                            StockAccount = unpacker.GetStr(FieldName(4210)),
                            StockCode = unpacker.GetStr(FieldName(1712)),
                            EntrustBS = unpacker.GetChar(FieldName(394)),
                            BusinessPrice = unpacker.GetDouble(FieldName(1516)),
                            BusinessAmount = unpacker.GetInt(FieldName(550)),
                            EntrustNo = unpacker.GetStr(FieldName(346)),
                            StockName = unpacker.GetStr(FieldName(1736)),
                            ReportNo = unpacker.GetInt(FieldName(1426)),
                            EntrustProp = unpacker.GetStr(FieldName(1328)),
                            OrderId = unpacker.GetStr(FieldName(1790)),
                            OrigOrderId = unpacker.GetStr(FieldName(1810)),
                            BatchNo = unpacker.GetInt(FieldName(982)),
                            CancelInfo = unpacker.GetStr(FieldName(1466)),
                            EntrustAmount = unpacker.GetInt(FieldName(456)),
                            EntrustDate = unpacker.GetInt(FieldName(3222)),
                            EntrustPrice = unpacker.GetDouble(FieldName(488)),
                            EntrustStatus = unpacker.GetChar(FieldName(518)),
                            EntrustTime = unpacker.GetInt(FieldName(584)),
                            EntrustType = unpacker.GetChar(FieldName(1176)),
                            InitDate = unpacker.GetInt(FieldName(1356)),
                            PositionStr = unpacker.GetStr(FieldName(3536)),
                            ReportTime = unpacker.GetInt(FieldName(1280)),
                            WithdrawAmount = unpacker.GetInt(FieldName(2756)),
                            MeetingSeq = unpacker.GetStr(FieldName(25442), ""),
                            BusinessBalance = unpacker.GetDouble(FieldName(1516)) * unpacker.GetInt(FieldName(550))
                        };
                        // Every row is kept; unlike the deal query, this loop applies no filter.
                        reply.Result.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => {
                    // Only the message is kept, and the method still returns reply normally, so a
                    // caller detects failure by checking the reply rather than by catching an
                    // exception.
                    reply.SetError(ex.Message);
                }
            };
            // reply is returned only after this await, so the handlers get the chance to write
            // into it first.
            await function.Call();

            return reply;
        }

        /// <summary>
        /// 当日成交查询
        /// </summary>
        public async Task<Reply<DealQryResponse>> DealQryAsync(DealQryRequest request) {
            var reply = new Reply<DealQryResponse>();

            // This query sends a fixed length of 16000000 for every field, where the day's order
            // query uses UfxConst.MaxStringLength.
            var function = new UfxFunction {
                FunctionNo = UFTFunctionKey.FUNC_SECU_REALTIME_QRY,
                PackerHandler = packer => {
                    // Nine fields here against thirteen in the order query: query_direction,
                    // exchange_type, stock_code and report_no are not sent.
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("opentrust_wt_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    // branch_no is declared Int32 here but String in the order query, though both
                    // are filled from request.BranchNo.
                    packer.AddField("branch_no", T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int32, 16000000, 4);

                    packer.AddValue(request.UserToken);
                    // Unlike the order query, the entrust-way and station values come from the
                    // request rather than from "0" and Const.OpStation.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);

                },
                UnPackerHandler = unpacker => {
                    // Same cursor pattern as the order query: Next() at the bottom of the body is
                    // what moves the loop forward.
                    while (!unpacker.IsEOF) {
                        // BusinessBalance is read directly from its own column here, not computed
                        // from price and amount as in the order query.
                        var item = new DealQryResponse {
                            SerialNo = unpacker.GetInt(FieldName(6678)),
                            Date = unpacker.GetInt(FieldName(26150)),
                            ExchangeType = unpacker.GetStr(FieldName(1002)),
                            FundAccount = unpacker.GetStr(FieldName(1032)),
                            StockAccount = unpacker.GetStr(FieldName(4210)),
                            StockCode = unpacker.GetStr(FieldName(1712)),
                            EntrustBS = unpacker.GetChar(FieldName(394)),
                            BusinessPrice = unpacker.GetDouble(FieldName(1516)),
                            BusinessAmount = unpacker.GetInt(FieldName(550)),
                            BusinessTime = unpacker.GetInt(FieldName(808)),
                            RealType = unpacker.GetChar(FieldName(1378)),
                            RealStatus = unpacker.GetChar(FieldName(1400)),
                            BusinessTimes = unpacker.GetInt(FieldName(26162)),
                            EntrustNo = unpacker.GetStr(FieldName(346)),                                 
                            BusinessBalance = unpacker.GetDouble(FieldName(1204)),
                            StockName = unpacker.GetStr(FieldName(1736)),
                            ReportNo = unpacker.GetInt(FieldName(1426)),                 
                            EntrustProp = unpacker.GetStr(FieldName(1328)),
                            BusinessNo = unpacker.GetInt(FieldName(26194)),
                            OrderId = unpacker.GetStr(FieldName(1790)),
                            OrigOrderId = unpacker.GetStr(FieldName(1810)),                                
                            BusinessId = unpacker.GetStr(FieldName(740)),
                            PositionStr = unpacker.GetStr(FieldName(3536))
                        };
                        // A row is kept only when neither RealType nor RealStatus is '2', and it
                        // is dropped if either one is. For example, RealType '0' with RealStatus
                        // '2' is skipped, while RealType '0' with RealStatus '0' is kept. Next()
                        // runs for skipped rows as well, so filtering never stalls the loop.
                        if (item.RealType != '2' && item.RealStatus != '2') {
                            reply.Result.Add(item);
                        }
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => {
                    // As in the order query, only the message is stored, and the reply is still
                    // returned to the caller.
                    reply.SetError(ex.Message);
                }
            };
            await function.Call();

            return reply;
        }
    }
}
