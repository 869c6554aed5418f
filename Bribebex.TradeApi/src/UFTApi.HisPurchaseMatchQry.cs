/*
 * Fetches past subscription numbering rows for one account over a date range, one
 * HisPurchaseMatchQryResponse per returned row. QueryHisPurchaseList hands a UfxFunction for
 * FUNC_HIS_MATCHINFO_QRY a packer callback that declares twelve fields and writes the request's
 * values. It also gives it an unpacker callback that reads the result set until its end, and an
 * exception callback that records the message. The shared reply object collects rows or the error
 * and is returned after Call completes.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 历史申购配号查询（339301）
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<HisPurchaseMatchQryResponse>> QueryHisPurchaseList(HisPurchaseMatchQryRequest request)
        {
            // The callbacks below close over this reply, so rows and error text both land in the
            // one object returned at the end.
            var reply = new Reply<HisPurchaseMatchQryResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_HIS_MATCHINFO_QRY,
                PackerHandler = packer =>
                {
                    // AddField and AddValue calls are matched by position, so the twelve
                    // declarations must stay in the same order as the twelve values written after
                    // them. A field added without a value, or the reverse, shifts every later
                    // pairing.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8856), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(6472), T2PackerFieldType.Int, 16000000, 4);
                    // The field under key 1712 carries request.StockCode; each row's StockCode is
                    // read back under the same key.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(58816), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(6116), T2PackerFieldType.Int, 16000000, 4);
                    // Account identity and credentials (BranchNo, ClientId, FundAccount, Password,
                    // UserToken) go out in the fields declared third to seventh.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = unpacker =>
                {
                    // The explicit cast throws InvalidCastException if the unpacker is not an
                    // IT2ResultSet.
                    var resultSet = (IT2ResultSet)unpacker;
                    // When the result set is empty the loop body never runs, and the reply holds
                    // no rows from this call.
                    while (!resultSet.IsEOF)
                    {
                        // reply.Result is read again on every pass, and each new row is added to
                        // it in the order the result set yields rows.
                        var list = reply.Result;
                        // Numeric columns (SerialNo, OccurAmount, InitDate, EntrustBS) use GetInt,
                        // while EntrustNo, like the other text columns, is read with GetStr.
                        var item = new HisPurchaseMatchQryResponse
                        {
                            SerialNo = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(6678)),
                            OccurAmount = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(22460)),
                            ExchangeType = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002)),
                            StockCode = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712)),
                            Remark = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3612)),
                            PositionStr = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536)),
                            InitDate = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1356)),
                            EntrustBS = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(394)),
                            EntrustNo = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(346))
                        };
                        list.Add(item);
                        // Advancing with Next is what lets IsEOF eventually turn true and end the
                        // loop.
                        resultSet.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            // The reply is returned after Call finishes; an exception routed to the exception
            // callback shows up only through SetError on it.
            return reply;
        }
    }
}
