/*
 * Runs a paged query for margin contracts over the T2 message channel and turns each returned row
 * into a MarginCompactQryResponse inside a Reply. The MarginCompactQry method first checks that a
 * request was given, then copies its paging values into a keyed parameter map and sends it as
 * business message 367. The success callback walks the result set row by row and adds one response
 * object per row to the reply. The failure callback writes the exception message into the same
 * reply and passes it on for relogin detection. Both callbacks write into locals and the reply
 * that the method creates, so the caller only ever sees that one Reply object.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Gets its result from the callbacks given to SendBizMessage and never throws for a
        /// missing request or a reported failure; callers must inspect the returned reply for an
        /// error instead of relying on an exception.
        /// </summary>
        public async Task<Reply<MarginCompactQryResponse>> MarginCompactQry(MarginCompactQryRequest request)
        {
            // Created before any check so that the null-request path and the send path hand back
            // the same kind of object, and so that both callbacks can write into it.
            Reply<MarginCompactQryResponse> reply = new Reply<MarginCompactQryResponse>();
            // A null request stops here: the error is put on the reply and logged, and no message
            // is sent, so the reply holds an error and no rows.
            if (request == null)
            {
                reply.SetError("请求参数未初始化");
                LogTool.LogError("请求参数未初始化");
                return reply;
            }
            // Numeric string keys identify the request fields in the T2 message; the three request
            // values go in unchanged and unvalidated, so null or empty values are sent as they
            // are.
            IDictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("972", request.Page_flag);
            parameters.Add("1000", request.Need_count);
            parameters.Add("2315", request.Position_str);
            // These locals are captured by the row callback and updated once per row; they start
            // at an empty string, '0' and 0 so they hold defined values even when no rows come
            // back.
            string positionStr = string.Empty;
            char pageFlag = '0';
            int count = 0;
            // The method awaits the send and returns the reply after it completes; rows are added
            // and errors set only from inside the two callbacks passed here.
            await T2SDKHelper.Instance().SendBizMessage(367, parameters, (IT2UnPacker unpacker) =>
            {
                // Reads rows until the result set reports end of data; an empty result set skips
                // the loop, leaving the reply with no items and count at 0. The unpacker is cast
                // to IT2ResultSet at every access, so an object that does not implement that
                // interface throws InvalidCastException.
                while (!((IT2ResultSet)unpacker).IsEOF)
                {
                    // Overwritten on each row, so after the loop it holds the value from the last
                    // row read, with '1' as the fallback the getter uses.
                    pageFlag = ((IT2ResultSet)unpacker).GetChar("972", '1');
                    // Each getter takes a field key and a fallback, so an item gets 0, 0.0, an
                    // empty string or '0' wherever the getter falls back. Three fields are read
                    // twice with different fallbacks: "6099" and "6329" as 0.0 and -1, "6113" as 0
                    // and -1, and "6237" as '0' and '\0'. The paired properties differ only where
                    // the getter falls back; for example, if it falls back for "6099",
                    // RealCompactBalance is 0.0 while RealCompactBalance_Flag is -1, whereas a row
                    // that carries 0 gives 0 for both. IsChecked always starts false.
                    MarginCompactQryResponse item = new MarginCompactQryResponse
                    {
                        IsChecked = false,
                        OpenDate = ((IT2ResultSet)unpacker).GetInt("881", 0),
                        CompactId = ((IT2ResultSet)unpacker).GetStr("1054", ""),
                        FundAccount = ((IT2ResultSet)unpacker).GetStr("1021", ""),
                        MoneyType = ((IT2ResultSet)unpacker).GetStr("1104", ""),
                        ExchangeType = ((IT2ResultSet)unpacker).GetStr("1003", ""),
                        StockAccount = ((IT2ResultSet)unpacker).GetStr("1244", ""),
                        StockCode = ((IT2ResultSet)unpacker).GetStr("1256", ""),
                        CrdtRatio = ((IT2ResultSet)unpacker).GetDouble("6029", 0.0),
                        EntrustNo = ((IT2ResultSet)unpacker).GetStr("1028", ""),
                        EntrustPrice = ((IT2ResultSet)unpacker).GetDouble("1299", 0.0),
                        EntrustAmount = ((IT2ResultSet)unpacker).GetInt("1211", 0),
                        EntrustBalance = ((IT2ResultSet)unpacker).GetDouble("1281", 0.0),
                        BusinessPrice = ((IT2ResultSet)unpacker).GetDouble("1630", 0.0),
                        BusinessAmount = ((IT2ResultSet)unpacker).GetInt("1506", 0),
                        BusinessBalance = ((IT2ResultSet)unpacker).GetDouble("1525", 0.0),
                        BusinessFare = ((IT2ResultSet)unpacker).GetDouble("1502", 0.0),
                        CompactType = ((IT2ResultSet)unpacker).GetChar("6015", '0'),
                        CompactStatus = ((IT2ResultSet)unpacker).GetChar("6043", '0'),
                        BeginCompactAmount = ((IT2ResultSet)unpacker).GetInt("6057", 0),
                        BeginCompactBalance = ((IT2ResultSet)unpacker).GetDouble("6071", 0.0),
                        BeginCompactFare = ((IT2ResultSet)unpacker).GetDouble("6085", 0.0),
                        RealCompactBalance = ((IT2ResultSet)unpacker).GetDouble("6099", 0.0),
                        RealCompactBalance_Flag = ((IT2ResultSet)unpacker).GetDouble("6099", -1),
                        RealCompactAmount = ((IT2ResultSet)unpacker).GetInt("6113", 0),
                        RealCompactAmount_Flag = ((IT2ResultSet)unpacker).GetInt("6113", -1),
                        RealCompactFare = ((IT2ResultSet)unpacker).GetDouble("6127", 0.0),
                        RealCompactInterest = ((IT2ResultSet)unpacker).GetDouble("6141", 0.0),
                        RepaidInterest = ((IT2ResultSet)unpacker).GetDouble("6155", 0.0),
                        RepaidAmount = ((IT2ResultSet)unpacker).GetInt("6169", 0),
                        RepaidBalance = ((IT2ResultSet)unpacker).GetDouble("6183", 0.0),
                        CompactInterest = ((IT2ResultSet)unpacker).GetDouble("1096", 0.0),
                        UsedBailBalance = ((IT2ResultSet)unpacker).GetDouble("6031", 0.0),
                        YearRate = ((IT2ResultSet)unpacker).GetDouble("6197", 0.0),
                        RetEndDate = ((IT2ResultSet)unpacker).GetInt("6209", 0),
                        DateClear = ((IT2ResultSet)unpacker).GetInt("990", 0),
                        CashgroupNo = ((IT2ResultSet)unpacker).GetStr("6223", ""),
                        CompactSource = ((IT2ResultSet)unpacker).GetChar("6237", '0'),
                        CompactSourceFlag = ((IT2ResultSet)unpacker).GetChar("6237", '\0'),
                        FinIncome = ((IT2ResultSet)unpacker).GetDouble("6007", 0.0),
                        SloIncome = ((IT2ResultSet)unpacker).GetDouble("6020", 0.0),
                        PostponeEndDate = ((IT2ResultSet)unpacker).GetInt("6251", 0),
                        PositionStr = ((IT2ResultSet)unpacker).GetStr("2234", ""),
                        StockName = ((IT2ResultSet)unpacker).GetStr("1257", ""),
                        TotalDebit = ((IT2ResultSet)unpacker).GetDouble("6003", 0.0),
                        CompactPostponeTimes = ((IT2ResultSet)unpacker).GetInt("6256", 0),
                        CompactPostponeStatus = ((IT2ResultSet)unpacker).GetChar("6268", '0'),
                        FineIntegral = ((IT2ResultSet)unpacker).GetDouble("6281", 0.0),
                        AccountCode = ((IT2ResultSet)unpacker).GetStr("1019", ""),
                        TotalBalance = ((IT2ResultSet)unpacker).GetDouble("6291", 0.0),
                        CurBalance = ((IT2ResultSet)unpacker).GetDouble("6301", 0.0),
                        TotalQty = ((IT2ResultSet)unpacker).GetInt("6309", 0),
                        DebitAmount = ((IT2ResultSet)unpacker).GetInt("6317", 0),
                        CurInterestFee = ((IT2ResultSet)unpacker).GetDouble("6329", 0.0),
                        CurInterestFee_Flag = ((IT2ResultSet)unpacker).GetDouble("6329", -1),
                        TodayRepaidBalance = ((IT2ResultSet)unpacker).GetDouble("6343", 0.0),
                        TodayRepaidAmount = ((IT2ResultSet)unpacker).GetInt("6357", 0),
                        TodayRepaidInterest = ((IT2ResultSet)unpacker).GetDouble("6369", 0.0),
                        RLT_REPAID_QTY = ((IT2ResultSet)unpacker).GetDouble("6383", 0.0),
                        RLT_REPAID_AMT = ((IT2ResultSet)unpacker).GetDouble("6391", 0.0),
                        PcEndDate = ((IT2ResultSet)unpacker).GetInt("6399", 0),
                        TotalInterest = ((IT2ResultSet)unpacker).GetDouble("6407", 0.0),
                        ContractFee = ((IT2ResultSet)unpacker).GetDouble("6415", 0.0),
                        UnReturnAmount = ((IT2ResultSet)unpacker).GetInt("6423", 0),
                        TotalUnrepaidBalance = ((IT2ResultSet)unpacker).GetDouble("6433", 0.0),
                        TotalUnreturnInterest = ((IT2ResultSet)unpacker).GetDouble("6445", 0.0),
                        ContractId = ((IT2ResultSet)unpacker).GetStr("2354", ""),
                        ExpireDate = ((IT2ResultSet)unpacker).GetInt("6203", 0),
                        CompactLimit = ((IT2ResultSet)unpacker).GetInt("6466", 0),
                        InterestDate = ((IT2ResultSet)unpacker).GetInt("6476", 0),
                        HisRepaidBalance = ((IT2ResultSet)unpacker).GetDouble("6486", 0.0),
                        HisRepaidFare = ((IT2ResultSet)unpacker).GetDouble("6494", 0.0),
                        HisRepaidAmount = ((IT2ResultSet)unpacker).GetInt("6502", 0),
                        HisRepaidInterest = ((IT2ResultSet)unpacker).GetDouble("6510", 0.0),
                        HisFineInterest = ((IT2ResultSet)unpacker).GetDouble("6518", 0.0),
                        BeginCompactInterest = ((IT2ResultSet)unpacker).GetDouble("6526", 0.0),
                        BeginCompactFineInterest = ((IT2ResultSet)unpacker).GetDouble("6538", 0.0),
                        RealCompactFineInterest = ((IT2ResultSet)unpacker).GetDouble("6550", 0.0),
                        RepaidFare = ((IT2ResultSet)unpacker).GetDouble("6562", 0.0),
                        RepaidFineInterest = ((IT2ResultSet)unpacker).GetDouble("6574", 0.0),
                        Rate = ((IT2ResultSet)unpacker).GetDouble("6586", 0.0),
                        FineRate = ((IT2ResultSet)unpacker).GetDouble("6598", 0.0),
                        RateBase = ((IT2ResultSet)unpacker).GetDouble("6610", 0.0),
                        StepInterest = ((IT2ResultSet)unpacker).GetDouble("6622", 0.0),
                        PreInterest = ((IT2ResultSet)unpacker).GetDouble("1047", 0.0),
                        FineInterestProduct = ((IT2ResultSet)unpacker).GetDouble("6634", 0.0),
                        PreFineInterest = ((IT2ResultSet)unpacker).GetDouble("6646", 0.0),
                        StepFineInterest = ((IT2ResultSet)unpacker).GetDouble("6658", 0.0),
                        BailRatio = ((IT2ResultSet)unpacker).GetDouble("6670", 0.0),
                        RecoupAmount = ((IT2ResultSet)unpacker).GetInt("6682", 0),
                        RecoupBalance = ((IT2ResultSet)unpacker).GetDouble("6694", 0.0),
                        PreFrozenBalance = ((IT2ResultSet)unpacker).GetDouble("6706", 0.0),
                        ClearBalance = ((IT2ResultSet)unpacker).GetDouble("1821", 0.0),
                        Fee = ((IT2ResultSet)unpacker).GetDouble("6718", 0.0),
                        OverDueFee = ((IT2ResultSet)unpacker).GetDouble("6725", 0.0),
                        PuniFee = ((IT2ResultSet)unpacker).GetDouble("6731", 0.0),
                        PuniFeeRepay = ((IT2ResultSet)unpacker).GetDouble("6737", 0.0),
                        Rights = ((IT2ResultSet)unpacker).GetDouble("6743", 0.0),
                        OverDueRights = ((IT2ResultSet)unpacker).GetDouble("6750", 0.0),
                        RightsRepay = ((IT2ResultSet)unpacker).GetDouble("6756", 0.0),
                        LastPrice = ((IT2ResultSet)unpacker).GetDouble("1172", 0.0),
                        ProfitCost = ((IT2ResultSet)unpacker).GetDouble("6762", 0.0),
                        LastDate = ((IT2ResultSet)unpacker).GetInt("6768", 0),
                        ClosedDate = ((IT2ResultSet)unpacker).GetInt("6774", 0),
                        PuniDebts = ((IT2ResultSet)unpacker).GetDouble("6780", 0.0),
                        PuniDebtsRepay = ((IT2ResultSet)unpacker).GetDouble("6786", 0.0),
                        PuniDebtSunFrz = ((IT2ResultSet)unpacker).GetDouble("6792", 0.0),
                        PuniFeeUnFrz = ((IT2ResultSet)unpacker).GetDouble("6798", 0.0),
                        PuniRights = ((IT2ResultSet)unpacker).GetDouble("6804", 0.0),
                        PuniRightsRepay = ((IT2ResultSet)unpacker).GetDouble("6810", 0.0),
                        PuniRightSunFrz = ((IT2ResultSet)unpacker).GetDouble("6816", 0.0),
                        FeeunFrz = ((IT2ResultSet)unpacker).GetDouble("6822", 0.0),
                        OverDueFeeUnFrz = ((IT2ResultSet)unpacker).GetDouble("6829", 0.0),
                        RightsQty = ((IT2ResultSet)unpacker).GetInt("6835", 0),
                        OverDueRightsQty = ((IT2ResultSet)unpacker).GetInt("6841", 0),
                        DeferTimes = ((IT2ResultSet)unpacker).GetInt("6847", 0),
                        DeferFee = ((IT2ResultSet)unpacker).GetDouble("6853", 0.0),
                        Remark = ((IT2ResultSet)unpacker).GetStr("2236", ""),
                        InitDate = ((IT2ResultSet)unpacker).GetInt("1247", 0),
                        WithdrawAmount = ((IT2ResultSet)unpacker).GetInt("1526", 0),
                        CompactIntegral = ((IT2ResultSet)unpacker).GetDouble("6861", 0.0),
                        EntrustDate = ((IT2ResultSet)unpacker).GetInt("1012", 0),
                        SerialNo = ((IT2ResultSet)unpacker).GetStr("6005", ""),
                        CashgroupProp = ((IT2ResultSet)unpacker).GetChar("4013", '0'),
                        CompactIncome = ((IT2ResultSet)unpacker).GetDouble("6871", 0.0),
                        IsExtended = ((IT2ResultSet)unpacker).GetInt("6877", 0),
                        DueRightQty = ((IT2ResultSet)unpacker).GetInt("6886", 0),
                    };
                    // Keeps the position string of the latest row, read from key "2234" even
                    // though the request sent its position under "2315"; after the loop it is the
                    // last row's value, or still empty when no rows arrived.
                    positionStr = item.PositionStr;
                    // Items are appended in the order the rows are read, so the reply keeps the
                    // server's row order.
                    reply.Result.Add(item);
                    ((IT2ResultSet)unpacker).Next();
                    // Next is called just before this and must stay inside the loop; without it
                    // IsEOF would never become true and the loop would not end. The count then
                    // equals the number of items added in this call.
                    count++;
                }
            }, (Exception ex) =>
            {
                // Only the exception message is kept on the reply; rows added before the failure
                // stay in reply.Result, so a reply can carry both an error and a partial list.
                reply.SetError(ex.Message);
                // Given the same message text, so the check depends on the wording of the
                // exception rather than on its type.
                DetectReloginRequired(ex.Message);
            });
            // The same reply object is returned on success and on failure; callers must check it
            // for an error set by the failure callback as well as read its rows.
            return reply;
        }
    }
}
