/*
 * Runs four asynchronous broker queries that share one pattern: create a Reply, configure a
 * UfxFunction with a function number and three callbacks, await its Call, and return the reply.
 * The packer callback declares request fields by name and type, then appends the values in the
 * same order, so fields and values pair by position. The unpacker callback fills the reply, either
 * by looping rows into Result or by setting properties on the single Response object. The
 * exception callback stores only the message, on the same reply object that all three callbacks
 * share.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class UFTApi
    {
        /// <summary>
        /// 基金历史委托查询
        /// </summary>
        public async Task<Reply<AHFundHisEntrustQryResponse>> AHFundHisEntrustQryAsync(AHFundHisEntrustQryRequest request)
        {
            // The reply is created before the call so the unpacker and exception callbacks can
            // close over it and write into it; this same instance is returned at the end.
            var reply = new Reply<AHFundHisEntrustQryResponse>();
            // The object initializer wires all callbacks before Call runs, and Call is awaited, so
            // the reply holds whatever the callbacks wrote before it is returned.
            await new UfxFunction()
            {
                FunctionNo = 339308,
                PackerHandler = packer =>
                {
                    // All fields are declared first and values are added afterwards, and each
                    // value fills the field at the same index. Adding a request field means adding
                    // an AddField here and an AddValue at the matching place below; otherwise
                    // every later value shifts onto the wrong field.
                    packer.AddField("nOpEntrustWay", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("cOpStation", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sBranchNo", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("sClientId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sFundAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sPassword", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sUserToken", T2PackerFieldType.String, 16000000, 4);
                    // The start and end of the date range are packed into Int fields.
                    packer.AddField("sStartDate", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("sEndDate", T2PackerFieldType.Int, 16000000, 4);
                    // The position string and requested row count are sent together; each returned
                    // row also carries its own sPositionStr, read at the end of the loop below.
                    packer.AddField("sPositionStr", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sRequestNum", T2PackerFieldType.Int, 16000000, 4);

                    // The eleven values follow the declaration order above: OpEntrustWay fills
                    // nOpEntrustWay, OpStation fills cOpStation, and so on down to RequestNum for
                    // sRequestNum.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are appended to the reply's existing Result list rather than to a new
                    // list, so the returned reply holds every row read here.
                    var resultList = reply.Result;

                    // Reads one record per pass until the unpacker reports end of data. With no
                    // rows, IsEOF is already true, and Result is left as the reply created it.
                    while (!unpacker.IsEOF)
                    {
                        // A fresh response object per row, so the rows added to the list share no
                        // state.
                        var result = new AHFundHisEntrustQryResponse();

                        // Each value is read by field name from the current row. The getter used
                        // (string, int, double or char) sets the conversion, so changing a
                        // property's type means changing its getter too.
                        result.EntrustNo = unpacker.GetStr("sEntrustNo");
                        result.AllotNo = unpacker.GetStr("sAllotNo");
                        result.BranchNo = unpacker.GetInt("sBranchNo");
                        result.BusinessAmount = unpacker.GetInt("nBusinessAmount");
                        result.BusinessBalance = unpacker.GetDouble("dBusinessBalance");
                        result.BusinessFlag = unpacker.GetInt("nBusinessFlag");
                        result.BusinessName = unpacker.GetStr("sBusinessName");
                        result.ClientId = unpacker.GetStr("sClientId");
                        result.CurrDate = unpacker.GetInt("nCurrDate");
                        result.CurrTime = unpacker.GetInt("nCurrTime");
                        result.Discount = unpacker.GetDouble("dDiscount");
                        result.EntrustAmount = unpacker.GetInt("nEntrustAmount");
                        result.EntrustBalance = unpacker.GetDouble("dEntrustBalance");
                        // The entrust status is the only field here read as a single char.
                        result.EntrustStatus = unpacker.GetChar("cEntrustStatus");
                        result.ExchangeType = unpacker.GetStr("sExchangeType");
                        result.Fare = unpacker.GetDouble("dFare");
                        result.FundAccount = unpacker.GetStr("sFundAccount");
                        result.ReportTime = unpacker.GetInt("nReportTime");
                        result.ReturnCode = unpacker.GetStr("sReturnCode");
                        result.ReturnInfo = unpacker.GetStr("sReturnInfo");
                        result.StockAccount = unpacker.GetStr("sStockAccount");
                        result.StockCode = unpacker.GetStr("sStockCode");
                        result.StockName = unpacker.GetStr("sStockName");
                        result.TransCode = unpacker.GetStr("sTransCode");
                        result.PositionStr = unpacker.GetStr("sPositionStr");

                        resultList.Add(result);

                        // Advancing the unpacker is what ends the loop; without this call the same
                        // row would be read and added forever.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the message text is kept on the reply; the exception object itself is
                    // not stored.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The same reply the callbacks wrote into is returned; this method neither checks it
            // for an error nor throws.
            return reply;
        }

        /// <summary>
        /// A股资金合并查询
        /// </summary>
        public async Task<Reply<FundMergeSplitAmountQryResponse>> FundMergeSplitAmountQryAsync(FundMergeSplitAmountQryRequest request)
        {
            var reply = new Reply<FundMergeSplitAmountQryResponse>();
            await new UfxFunction()
            {
                FunctionNo = 333033,
                PackerHandler = packer =>
                {
                    // In this query nOpEntrustWay is declared as a Char field. The eight values
                    // below must line up with these eight fields by position.
                    packer.AddField("nOpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("sClientId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("cOpStation", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sBranchNo", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("sPassword", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sFundAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sExchangeType", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sStockCode", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                },
                UnPackerHandler = unpacker =>
                {
                    // This query yields a single record, so the handler writes straight into
                    // reply.Response instead of looping. It reads the current row without testing
                    // IsEOF.
                    var result = reply.Response;

                    // The merge and split amounts are both read as integers from that one row.
                    result.MergeAmount = unpacker.GetInt("nMergeAmount");
                    result.SplitAmount = unpacker.GetInt("nSplitAmount");
                },
                ExceptionHandler = ex =>
                {
                    // As in the other queries, a failure leaves only its message on the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// A股银行信息查询
        /// </summary>
        public async Task<Reply<BankInfoQryResponse>> BankInfoQryAsync(BankInfoQryRequest request)
        {
            var reply = new Reply<BankInfoQryResponse>();
            await new UfxFunction()
            {
                FunctionNo = 331157,
                PackerHandler = packer =>
                {
                    // Seven fields are declared here with BranchNo first, and the seven values
                    // below follow that same order.
                    packer.AddField("sBranchNo", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("nOpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("cOpStation", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sClientId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sFundAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sPassword", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sUserToken", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                },
                UnPackerHandler = unpacker =>
                {
                    // Every bank row is collected into the reply's Result list, following the same
                    // loop-and-advance pattern as the fund history query.
                    var resultList = reply.Result;

                    while (!unpacker.IsEOF)
                    {
                        var result = new BankInfoQryResponse();

                        // Each row supplies three strings: bank name, money type and bank number.
                        result.BankName = unpacker.GetStr("sBankName");
                        result.MoneyType = unpacker.GetStr("sMoneyType");
                        result.BankNo = unpacker.GetStr("sBankNo");

                        resultList.Add(result);

                        // Advancing here is what lets the loop reach end of data and stop.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// A股银行序号查询
        /// </summary>
        public async Task<Reply<SerialNoQryResponse>> SerialNoQryAsync(SerialNoQryRequest request)
        {
            var reply = new Reply<SerialNoQryResponse>();
            await new UfxFunction()
            {
                FunctionNo = 332253,
                PackerHandler = packer =>
                {
                    // Nine fields are declared. The last two, sBankNo and sMoneyType, carry the
                    // same kinds of values that BankInfoQryAsync reads from each of its rows.
                    packer.AddField("sBranchNo", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("nOpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("cOpStation", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sClientId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sFundAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sPassword", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sUserToken", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sBankNo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("sMoneyType", T2PackerFieldType.String, 16000000, 4);

                    // The values keep the declared order, ending with BankNo and then MoneyType.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.BankNo);
                    packer.AddValue(request.MoneyType);
                },
                UnPackerHandler = unpacker =>
                {
                    // A single integer is read from the current row into Response; nothing checks
                    // first whether a row exists.
                    reply.Response.SerialNo = unpacker.GetInt("nSerialNo");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
    }
}
