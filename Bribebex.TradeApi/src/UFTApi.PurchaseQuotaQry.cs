/*
 * Fetches subscription quota rows for one account, one PurchaseQuotaQryResponse per exchange row
 * returned. QueryPurchaseAmount sends FUNC_SECUSUBEQUITY_QRY through a UfxFunction whose packer
 * writes seven operator, account and credential fields. Its unpacker copies each row into the
 * reply, and its exception callback records the message there.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 申购额度查询（333039）
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseAmount(PurchaseQuotaQryRequest request)
        {
            // The reply is filled by the callbacks and returned after Call, with rows or error
            // text.
            var reply = new Reply<PurchaseQuotaQryResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_SECUSUBEQUITY_QRY,
                PackerHandler = packer =>
                {
                    // All seven fields are declared as String and pair by position with the seven
                    // AddValue calls below. Keep both lists in the same order.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                    // Unlike the history queries, no date range, stock code, position or request
                    // count is sent; only operator and account identity go out.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                },
                UnPackerHandler = unpacker =>
                {
                    // The explicit cast throws InvalidCastException if the unpacker is not an
                    // IT2ResultSet.
                    var resultSet = (IT2ResultSet)unpacker;
                    var list = reply.Result;
                    // An empty result set leaves the reply with no rows from this call.
                    while (!resultSet.IsEOF)
                    {
                        // EnableAmount and StibEnableQuota are read as int with GetInt;
                        // ExchangeType and StockAccount are read with GetStr.
                        var item = new PurchaseQuotaQryResponse
                        {
                            ExchangeType = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002)),
                            StockAccount = resultSet.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(4210)),
                            EnableAmount = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(6768)),
                            StibEnableQuota = resultSet.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(31526))
                        };
                        list.Add(item);
                        // Next advances the cursor so IsEOF can end the loop.
                        resultSet.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();
            // Errors passed to the exception callback reach callers only as SetError on this
            // returned reply.
            return reply;
        }
    }
}
