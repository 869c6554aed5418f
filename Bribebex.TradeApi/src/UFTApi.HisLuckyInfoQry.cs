/*
 * Fetches past allotment rows for one account over a date range and turns each returned row into a
 * HisLuckyInfoQryResponse. QueryHisLuckyList builds a UfxFunction for FUNC_HIS_LUCKYINFO_QRY with
 * three callbacks. The packer callback declares twelve request fields and then writes the
 * request's values. The unpacker callback walks the returned result set row by row, and the
 * exception callback records the error message. All three callbacks capture the same reply, which
 * is returned once Call completes.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 历史中签中养信息查询（339302）
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<HisLuckyInfoQryResponse>> QueryHisLuckyList(HisLuckyInfoQryRequest request)
        {
            // The reply is created before the call so the callbacks can fill it; it is the one
            // object shared by the row and error paths.
            var reply = new Reply<HisLuckyInfoQryResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_HIS_LUCKYINFO_QRY,
                PackerHandler = packer =>
                {
                    // Fields and values are paired by position: the nth AddField names the column
                    // for the nth AddValue. Adding, removing or reordering a field here needs the
                    // same change in the AddValue list below; twelve of each are written.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8856), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(6472), T2PackerFieldType.Int, 16000000, 4);
                    // The field under key 1712 carries request.StockCode, and each returned row's
                    // StockCode is read back under that same key.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.String, 16000000, 4);
                    // PositionStr goes out under key 3536, the same key each returned row's
                    // PositionStr is read from.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(6116), T2PackerFieldType.Int, 16000000, 4);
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
                    var list = reply.Result;
                    // An empty result set skips the loop, so the reply comes back with no rows
                    // added by this callback.
                    while (!resultSet.IsEOF)
                    {
                        // Each column is read with the getter matching the property's type: GetInt
                        // for OccurAmount and InitDate, GetDouble for BusinessPrice, GetStr for
                        // the rest.
                        var item = new HisLuckyInfoQryResponse
                        {
                            ExchangeType = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002)),
                            StockCode = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712)),
                            OccurAmount = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(22460)),
                            BusinessPrice = resultSet.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(1516)),
                            InitDate = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1356)),
                            PositionStr = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536))
                        };
                        list.Add(item);
                        // Next moves to the following row; without it IsEOF never turns true and
                        // the loop does not end.
                        resultSet.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            // Failures caught by the exception callback reach the caller only through SetError on
            // this reply, so callers must check it as well as its rows.
            return reply;
        }
    }
}
