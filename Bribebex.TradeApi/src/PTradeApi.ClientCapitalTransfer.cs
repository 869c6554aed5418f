/*
 * Runs four request/reply calls, numbered 362807, 362917, 362818 and 362842, each through a fresh
 * UfxFunction bound to SysNodeId. Every method takes the same path: it creates an empty Reply, the
 * packer callback writes the header via HeaderPacker, declares typed fields, calls RequestPacker,
 * then adds one value per declared field in declaration order, and the unpacker callback copies
 * reply columns into that Reply. All four layouts open with the same eight fields, carrying
 * BranchNo through AssetProp. Failures reach the caller only as a message set on the Reply, which
 * each method returns after awaiting Call.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Sends a bank-to-securities transfer request as function 362807, with the bank, amount and
        /// direction under PTradeApi's own names (T2PF, as its 362904 sends them), and returns the reply
        /// without reading any result fields. Errors raised during the call are recorded on the
        /// reply with SetError instead of being thrown, so callers must check the reply rather than
        /// catch exceptions.
        /// </summary>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            // The reply exists before the function is built so that the unpacker and exception
            // lambdas can capture it; whatever those callbacks write lands on the very object this
            // method returns.
            var reply = new Reply<BankSecuTransferResponse>();
            // A new UfxFunction is built for every call and addressed to SysNodeId; its three
            // handlers are set in the object initializer, and the packer and unpacker are the
            // callbacks Call is given to work with.
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362807,
                PackerHandler = packer =>
                {
                    // HeaderPacker comes before any AddField, in this and in the other three
                    // methods.
                    HeaderPacker(packer);
                    // Fields are named by an index looked up through
                    // FieldNameTable.FieldNames.yqHGJ2SXdjj. The declared type has to suit the
                    // value added at the same position later, so this INT field pairs with
                    // BranchNo, the first value.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.TYPE_INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.TYPE_CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.TYPE_CHAR, 16000000, 4);
                    // These four indexes carry ClientGuid, ClientInfo, ClientIP and ClientMAC in
                    // this layout. QueryClientCapital and both transfer methods declare 8686,
                    // 8712, 8418 and 8440 for those same four values instead.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(9204), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(9230), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8936), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8958), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    // The last six fields are named by T2PF constants rather than table lookups.
                    // Their order has to stay BankPassword, FundPassword, MoneyType, BankNo,
                    // OccurBalance, TransferDirection to match the values added at the end.
                    packer.AddField(T2PF.BANK_PASSWD, T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(T2PF.FUND_PASSWD, T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(T2PF.MONEY_TYPE, T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(T2PF.BANK_NO, T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(T2PF.OCC_BALANCE, T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(T2PF.TRANSFER_DIRECTION, T2PackerFieldType.TYPE_CHAR, 16000000, 4);

                    // RequestPacker is called only once the field list is complete and before the
                    // first value, an order all four methods keep.
                    RequestPacker(packer, request);
                    // There are eighteen values here, matching the eighteen fields declared above, and
                    // they are written in the same order.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.BankPassword);
                    packer.AddValue(request.FundPassword);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.BankNo);
                    packer.AddValue(request.OccurBalance);
                    // TransferDirection is the eighteenth and last value, filling the CHAR field
                    // declared last.
                    packer.AddValue(request.TransferDirection);
                },
                UnPackerHandler = unpacker =>
                {
                },
                ExceptionHandler = ex=> reply.SetError(ex.Message)
            };

            // The Reply is not inspected here. Any error message stored by the ExceptionHandler
            // passes through untouched, and only ex.Message is kept, not the exception object.
            await function.Call();

            return reply;
        }

        /// <summary>
        /// Sends function 362917 with only the twelve values BranchNo through ClientMAC. Each
        /// returned row becomes one ClientCapitalQryResponse appended to reply.Result. Errors are
        /// recorded with SetError rather than thrown.
        /// </summary>
        public async Task<Reply<ClientCapitalQryResponse>> QueryClientCapital(ClientCapitalQryRequest request)
        {
            var reply = new Reply<ClientCapitalQryResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362917,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.TYPE_INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.TYPE_CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.TYPE_CHAR, 16000000, 4);
                    // ClientGuid through ClientMAC use the 8686, 8712, 8418 and 8440 indexes here,
                    // the same four both transfer methods declare for them.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.TYPE_STRING, 16000000, 4);

                    // With no field beyond the twelve declared above, exactly twelve values
                    // follow, in the same order.
                    RequestPacker(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are appended to the collection reply.Result already holds, not to a new
                    // one. The method therefore returns whatever that collection contains once the
                    // loop ends.
                    var response = reply.Result;

                    // The loop continues until the unpacker reports EOF. A reply with no rows
                    // skips the body and adds nothing to Result. For example, three rows lead to
                    // three Add calls and three Next calls before IsEOF becomes true.
                    while (!unpacker.IsEOF)
                    {
                        var record = new ClientCapitalQryResponse();
                        // The three balances are read as doubles with 0 as the second argument,
                        // and the two text columns with an empty string. Index 3650 is also the
                        // one the transfer methods declare for MoneyType.
                        record.CurrentBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(5784), 0);
                        record.EnableBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(5818), 0);
                        record.FetchBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(15996), 0);
                        record.MoneyType = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3650), "");
                        record.StockAccount = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(4210), "");
                        response.Add(record);
                        // Next has to follow Add. Without it the unpacker stays on the same row,
                        // and the loop keeps adding copies of it.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            };

            await function.Call();

            return reply;
        }

        /// <summary>
        /// Sends function 362818 with seventeen fields: MoneyType, OccurBalance and TransDirection
        /// follow the common eight, the four client-terminal values come next, and ExchangeType and
        /// PtEntrustSrc close the list. Only a serial number is read back, and errors go to
        /// SetError as in the other methods.
        /// </summary>
        public async Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request)
        {
            var reply = new Reply<CapitalTransferResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362818,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.TYPE_INT,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.TYPE_CHAR,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.TYPE_CHAR,16000000,4);
                    // Positions nine to eleven hold MoneyType as STRING, OccurBalance as DOUBLE
                    // and TransDirection as CHAR. Here the amount is declared as DOUBLE, unlike
                    // the STRING OCC_BALANCE field in BankSecuTransfer.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3650), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(7814), T2PackerFieldType.TYPE_DOUBLE,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(20544), T2PackerFieldType.TYPE_CHAR,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.TYPE_STRING,16000000,4);
                    // ExchangeType is declared as STRING, and PtEntrustSrc, the last value, is
                    // declared as INT.
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.TYPE_STRING,16000000,4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8936), T2PackerFieldType.TYPE_INT,16000000,4);

                    RequestPacker(packer, request);
                    // Seventeen values follow, one per field above, in the same order. Inserting a
                    // field without a value at the matching position would shift every later value
                    // into the wrong field. For example, one extra field at position twelve would
                    // put ClientGuid's value under the next field's name.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.OccurBalance);
                    packer.AddValue(request.TransDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only SerialNo is read, from the unpacker's current row with an empty string
                    // as the second argument. It goes to reply.Response, not to reply.Result as in
                    // QueryClientCapital. With no loop, any rows after the first are not read.
                    reply.Response.SerialNo = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(6678), "");
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            };

            await function.Call();

            return reply;
        }

        /// <summary>
        /// Builds the same seventeen-field request from the same CapitalTransferRequest as
        /// CapitalTransfer and reads back SerialNo in the same way; only the function number,
        /// 362842, differs. A layout change made in one of these two methods is not picked up by
        /// the other.
        /// </summary>
        public async Task<Reply<CapitalTransferResponse>> USTExchangeTransfer(CapitalTransferRequest request)
        {
            var reply = new Reply<CapitalTransferResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362842,
                PackerHandler = packer =>
                {
                    // This packer mirrors CapitalTransfer's line for line. The header, the field
                    // types and the value order all have to stay matched within this method on
                    // their own.
                    HeaderPacker(packer);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.TYPE_INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.TYPE_CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.TYPE_CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3650), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(7814), T2PackerFieldType.TYPE_DOUBLE, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(20544), T2PackerFieldType.TYPE_CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.TYPE_STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8936), T2PackerFieldType.TYPE_INT, 16000000, 4);

                    // As in CapitalTransfer, the seventeen values match the seventeen fields by
                    // position, ending with ExchangeType and PtEntrustSrc.
                    RequestPacker(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.OccurBalance);
                    packer.AddValue(request.TransDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // SerialNo is stored in reply.Response exactly as in CapitalTransfer, and rows
                    // after the current one are not read.
                    reply.Response.SerialNo = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(6678), "");
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            };

            // When this await completes, the returned Reply holds either the serial number or a
            // message set by the ExceptionHandler.
            await function.Call();

            return reply;
        }
    }
}
