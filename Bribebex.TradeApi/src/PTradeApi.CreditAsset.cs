/*
 * Queries margin-trading asset figures for one fund account. It builds a single request with
 * function number 362825, sends it through a UfxFunction on SysNodeId, and copies the returned
 * columns into the response held by the reply. If ReloginRequired is already set, nothing is sent
 * and an error reply comes back at once. The request side runs in two steps: it first declares
 * thirteen typed fields and then adds thirteen values in the same order. Each result column is
 * read by name with a fallback value. A failed call stores the exception message on the reply and
 * passes it to DetectReloginRequired.
 */
using TORREBEX.Communication;
using System;
using FieldNameTable;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 融资融券资产查询
        /// </summary>
        public async Task<Reply<CreditAssetQryResponse>> QueryCreditAsset(CreditAssetQryRequest request)
        {
            // The reply is created before any check so that both the early return and the normal
            // return hand back the same object. The unpacker and exception handlers close over
            // this variable and write into it.
            Reply<CreditAssetQryResponse> reply = new Reply<CreditAssetQryResponse>();
            // When this flag is set, the remote function is never called. ReplyWithError fills the
            // reply and the caller gets it without the await below.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // The object initializer wires the packing, unpacking and error handlers before Call
            // runs. The method awaits Call, so the reply is returned only after Call completes.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362825,
                PackerHandler = packer =>
                {
                    // HeaderPacker is given the packer before the thirteen field declarations that
                    // follow.
                    HeaderPacker(packer);
                    // Fields are declared here and values are added further down in the same
                    // order, so each AddValue lines up with the AddField at its position. For
                    // example, OpEntrustWay pairs with this first CHAR field, BranchNo with the
                    // third (INT) field, and AssetProp with the eighth (CHAR) field. Adding or
                    // moving a field means changing both lists at matching positions.
                    packer.AddField(FieldNames.GetName(5508), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.GetName(5540), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(1690), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNames.GetName(3628), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(1032), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(94), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(142), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(2732), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.GetName(3650), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(8686), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(8712), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(8418), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.GetName(8440), T2PackerFieldType.STRING, 16000000, 4);
                    // RequestPacker receives the request after the declarations are finished and
                    // before any value is added.
                    RequestPacker(packer, request);
                    // Values must stay in the exact order of the AddField calls above. Inserting a
                    // value out of place would shift every later value onto the wrong field.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // The handler writes into the response object already held by the reply, so
                    // the values appear in what the method returns.
                    CreditAssetQryResponse response = reply.Response;
                    // FundAccount is echoed from the request rather than read from the result.
                    response.FundAccount = request.FundAccount;
                    // The same column is read twice with different fallbacks. If it is present
                    // with the value 0, both MarketValue and MarketValueFlag are 0. If GetDouble
                    // falls back, MarketValue is 0 but MarketValueFlag is -1. That lets a caller
                    // tell a real zero from a missing value.
                    response.MarketValue = unpacker.GetDouble(FieldNames.GetName(13360), 0);
                    response.MarketValueFlag = unpacker.GetDouble(FieldNames.GetName(13360), -1);
                    response.AssureAsset = unpacker.GetDouble(FieldNames.GetName(35456), 0);
                    response.TotalDebit = unpacker.GetDouble(FieldNames.GetName(35484), 0);
                    response.PerAssurescaleValue = unpacker.GetDouble(FieldNames.GetName(35510), 0);
                    response.EnableBailBalance = unpacker.GetDouble(FieldNames.GetName(15822), 0);
                    response.UsedBailBalance = unpacker.GetDouble(FieldNames.GetName(15864), 0);
                    // A missing column and a real zero both give 0 here, so presence is tracked
                    // separately on the next line.
                    response.AssureEnbuyBalance = unpacker.GetDouble(FieldNames.GetName(35556), 0);
                    // FindColIndex returns -1 when the column is absent, so this flag is true only
                    // when the result carries the column, whatever its value.
                    response.HasAssureEnbuyBalance = unpacker.FindColIndex(FieldNames.GetName(35556)) != -1;
                    response.FinEnbuyBalance = unpacker.GetDouble(FieldNames.GetName(35600), 0);
                    response.SloEnrepaidBalance = unpacker.GetDouble(FieldNames.GetName(35638), 0);
                    response.FinEnrepaidBalance = unpacker.GetDouble(FieldNames.GetName(35682), 0);
                    response.FinMaxQuota = unpacker.GetDouble(FieldNames.GetName(35726), 0);
                    response.FinEnableQuota = unpacker.GetDouble(FieldNames.GetName(35756), 0);
                    response.FinUsedQuota = unpacker.GetDouble(FieldNames.GetName(35792), 0);
                    response.FinUsedBail = unpacker.GetDouble(FieldNames.GetName(35824), 0);
                    response.FinCompactBalance = unpacker.GetDouble(FieldNames.GetName(35234), 0);
                    response.FinCompactFare = unpacker.GetDouble(FieldNames.GetName(35854), 0);
                    response.FinCompactInterest = unpacker.GetDouble(FieldNames.GetName(35890), 0);
                    response.FinMarketValue = unpacker.GetDouble(FieldNames.GetName(35934), 0);
                    response.FinIncome = unpacker.GetDouble(FieldNames.GetName(35970), 0);
                    response.TotalMaxQuota = unpacker.GetDouble(FieldNames.GetName(35994), 0);
                    // String columns fall back to an empty string rather than null, so callers can
                    // use CrdtLevel, AccountCode and AssetNo without a null check.
                    response.CrdtLevel = unpacker.GetStr(FieldNames.GetName(36028), "");
                    response.SloMaxQuota = unpacker.GetDouble(FieldNames.GetName(36052), 0);
                    response.SloEnableQuota = unpacker.GetDouble(FieldNames.GetName(36082), 0);
                    response.SloUsedQuota = unpacker.GetDouble(FieldNames.GetName(36118), 0);
                    response.SloUsedBail = unpacker.GetDouble(FieldNames.GetName(36150), 0);
                    response.SloCompactBalance = unpacker.GetDouble(FieldNames.GetName(35276), 0);
                    response.SloCompactFare = unpacker.GetDouble(FieldNames.GetName(36180), 0);
                    response.SloCompactInterest = unpacker.GetDouble(FieldNames.GetName(36216), 0);
                    response.SloMarketValue = unpacker.GetDouble(FieldNames.GetName(36260), 0);
                    response.SloIncome = unpacker.GetDouble(FieldNames.GetName(36296), 0);
                    response.OtherFare = unpacker.GetDouble(FieldNames.GetName(29566), 0);
                    response.UnderlyMarketValue = unpacker.GetDouble(FieldNames.GetName(36320), 0);
                    response.FinUnbusiBalance = unpacker.GetDouble(FieldNames.GetName(36364), 0);
                    response.SloUnbusiBalance = unpacker.GetDouble(FieldNames.GetName(36404), 0);
                    response.EnableOutAsset = unpacker.GetDouble(FieldNames.GetName(36444), 0);
                    response.FinRatio = unpacker.GetDouble(FieldNames.GetName(36480), 0);
                    response.OtherCompactBalance = unpacker.GetDouble(FieldNames.GetName(36502), 0);
                    response.OtherCompactInterest = unpacker.GetDouble(FieldNames.GetName(36548), 0);
                    response.SloSellBalance = unpacker.GetDouble(FieldNames.GetName(35318), 0);
                    response.SumCompactInterest = unpacker.GetDouble(FieldNames.GetName(36596), 0);
                    // Like the other numeric reads, every missing amount below comes back as 0. A
                    // maintainer cannot tell absence from a zero balance except for the two fields
                    // with explicit presence handling above.
                    response.NetAsset = unpacker.GetDouble(FieldNames.GetName(5880), 0);
                    response.CashAsset = unpacker.GetDouble(FieldNames.GetName(28202), 0);
                    response.FundBalance = unpacker.GetDouble(FieldNames.GetName(28132), 0);
                    response.EnableBalance = unpacker.GetDouble(FieldNames.GetName(5818), 0);
                    // AccountCode and AssetNo are read as strings with the same empty-string
                    // fallback as CrdtLevel.
                    response.AccountCode = unpacker.GetStr(FieldNames.GetName(612), "");
                    response.AssetNo = unpacker.GetStr(FieldNames.GetName(4240), "");
                    response.NetUnfairAsset = unpacker.GetDouble(FieldNames.GetName(36640), 0);
                    response.EnableQuota = unpacker.GetDouble(FieldNames.GetName(36676), 0);
                    response.OccurQuota = unpacker.GetDouble(FieldNames.GetName(36704), 0);
                    response.RealSloValue = unpacker.GetDouble(FieldNames.GetName(36730), 0);
                    response.AssurescaleRatio = unpacker.GetDouble(FieldNames.GetName(36762), 0);
                    response.TotalIncomeBalance = unpacker.GetDouble(FieldNames.GetName(36800), 0);
                    response.AppendBalance = unpacker.GetDouble(FieldNames.GetName(36844), 0);
                    response.CsfcFinDebit = unpacker.GetDouble(FieldNames.GetName(36876), 0);
                    response.CsfcSloDebit = unpacker.GetDouble(FieldNames.GetName(36908), 0);
                    response.CsfcFinOtherFare = unpacker.GetDouble(FieldNames.GetName(36940), 0);
                    response.CsfcSloOtherFare = unpacker.GetDouble(FieldNames.GetName(36982), 0);
                    response.TotalAsset = unpacker.GetDouble(FieldNames.GetName(37024), 0);
                    response.CurrentBalance = unpacker.GetDouble(FieldNames.GetName(5784), 0);
                    response.AssertBalance = unpacker.GetDouble(FieldNames.GetName(37052), 0);
                    response.ClearBalance = unpacker.GetDouble(FieldNames.GetName(18556), 0);
                    response.AssureSecudisBalance = unpacker.GetDouble(FieldNames.GetName(37084), 0);
                    response.FetchBalance = unpacker.GetDouble(FieldNames.GetName(15996), 0);
                    response.AssetBalance = unpacker.GetDouble(FieldNames.GetName(13934), 0);
                    response.CompactInterest = unpacker.GetDouble(FieldNames.GetName(10818), 0);
                    response.FeeDebit = unpacker.GetDouble(FieldNames.GetName(37132), 0);
                    response.OtherDebit = unpacker.GetDouble(FieldNames.GetName(37154), 0);
                    response.DebitInterest = unpacker.GetDouble(FieldNames.GetName(17984), 0);
                    response.AssureUnfairAsset = unpacker.GetDouble(FieldNames.GetName(37180), 0);
                    response.SloSurplusBalance = unpacker.GetDouble(FieldNames.GetName(37222), 0);
                    // This is the last column mapped. Any new response property needs its own
                    // GetDouble or GetStr line here; otherwise it keeps whatever value the
                    // response object already held.
                    response.SloUsedBalance = unpacker.GetDouble(FieldNames.GetName(37264), 0);
                },
                ExceptionHandler = ex =>
                {
                    // The error is recorded on the same reply that the method returns, so the
                    // caller sees it without any exception escaping.
                    reply.SetError(ex.Message);
                    // The message goes to DetectReloginRequired after it is stored. The
                    // ReloginRequired check at the top of this method is what stops later calls
                    // from being sent.
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            // The reply is returned after both a successful call and a handled exception; only the
            // early relogin path returns before this point.
            return reply;
        }
    }
}
