/*
 * Lists new issues for one sub stock type and maps each returned row to a NewStockQryResponse.
 * QueryNewStock sends FUNC_NEW_STKCODE_QRY through a UfxFunction. Its packer writes three fields,
 * its unpacker fills the reply's rows, and its exception callback stores the error message on the
 * same reply.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 新股查询（330303）
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request)
        {
            // This reply is shared by the unpacker and exception callbacks and returned after the
            // call.
            var reply = new Reply<NewStockQryResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_NEW_STKCODE_QRY,
                PackerHandler = packer =>
                {
                    // The three declared fields pair by position with the three AddValue calls
                    // below, so their order has to match.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(25070), T2PackerFieldType.String, 16000000, 4);
                    // Only the two operator fields and the sub stock type asked are sent. This query
                    // takes no account or credential values.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    // SubStockType is the only filter sent; the rows returned are not narrowed by
                    // date or account here.
                    packer.AddValue(request.SubStockType);
                },
                UnPackerHandler = unpacker =>
                {
                    // The explicit cast throws InvalidCastException if the unpacker is not an
                    // IT2ResultSet.
                    var resultSet = (IT2ResultSet)unpacker;
                    var list = reply.Result;
                    // With an empty result set the loop never runs and no rows are added.
                    while (!resultSet.IsEOF)
                    {
                        // Prices and par value are read with GetDouble, unit and amount limits
                        // with GetInt, and codes, names, types and the control string with GetStr.
                        var item = new NewStockQryResponse
                        {
                            StockCode = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712)),
                            StockName = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1736)),
                            BuyUnit = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(31310)),
                            PriceStep = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(31330)),
                            StoreUnit = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(31354)),
                            ParValue = resultSet.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26408)),
                            HighAmount = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(9216)),
                            LowAmount = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(9242)),
                            LastPrice = resultSet.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13388)),
                            ExchangeType = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002)),
                            StockType = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1760)),
                            StkcodeCtrlStr = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(24794))
                        };
                        list.Add(item);
                        // Next steps to the following row; skipping it would keep the loop on the
                        // same row forever.
                        resultSet.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            // Callers get the rows and any error text together on this reply after Call completes.
            return reply;
        }
    }
}
