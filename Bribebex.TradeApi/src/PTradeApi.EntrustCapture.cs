/*
 * Builds the outgoing T2 messages for a normal buy/sell order, a private-placement buy/sell order
 * and an order withdrawal. Each capture class holds a request object, a request id and a stock
 * account, and its pack method writes to the packer in three phases: the shared header via
 * HeaderPacker, then a column list of field ids resolved to names, then RequestPacker, and finally
 * one value per declared field. Within each pack method the AddPackerField and AddValue calls
 * match in count, so values pair with fields by position. MarginEntrustCapture holds the same
 * three pieces of state.
 */
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Every field declared through AddPackerField gets this same width and the scale below,
        /// whatever its type, so changing either constant changes every column of all three
        /// messages at once.
        /// </summary>
        private const int PackerFieldWidth = 16000000;
        private const int PackerFieldScale = 4;

        /// <summary>
        /// Callers pass a numeric id rather than a field name; FieldNameTable.FieldNames.Get turns
        /// that id into the name given to packer.AddField. An id with no entry in that table fails
        /// here, before any value is written.
        /// </summary>
        private static void AddPackerField(IT2Packer packer, int fieldNameId, T2PackerFieldType fieldType)
        {
            packer.AddField(FieldNameTable.FieldNames.Get(fieldNameId), fieldType, PackerFieldWidth, PackerFieldScale);
        }

        // 买入/卖出申报
        private sealed partial class EntrustCapture
        {
            /// <summary>
            /// Supplies every value after the first except the stock account; pack methods read it
            /// without a null check, so it must be set before packing.
            /// </summary>
            public EntrustRequest request;
            /// <summary>
            /// Written as the first value, under the Int field with id 51254.
            /// </summary>
            public int requestId;
            /// <summary>
            /// Kept apart from the request and written under field id 4210 in all three messages.
            /// </summary>
            public string stockAccount;

            /// <summary>
            /// Declares 31 fields and then adds 31 values. The Nth AddValue call fills the Nth
            /// declared field, so inserting, removing or moving a line in one list without the
            /// matching line in the other shifts every later value into the wrong column.
            /// </summary>
            internal void PackEntrust(IT2Packer packer)
            {
                // The header goes out before any field declaration, and the same header, field
                // list, values order holds in every pack method in this file.
                HeaderPacker.Invoke(packer);
                // The declared type must fit the value added at the same position: for example Int
                // here takes requestId, Char 5508 takes OpEntrustWay, and Double 488 takes
                // EntrustPrice.
                AddPackerField(packer, 51254, T2PackerFieldType.Int);
                AddPackerField(packer, 5508, T2PackerFieldType.Char);
                AddPackerField(packer, 5540, T2PackerFieldType.String);
                AddPackerField(packer, 1690, T2PackerFieldType.Int);
                AddPackerField(packer, 3628, T2PackerFieldType.String);
                // Id 4210 is the stock account column; it comes sixth here and in the withdrawal
                // message, but eleventh in the private-placement message.
                AddPackerField(packer, 4210, T2PackerFieldType.String);
                AddPackerField(packer, 1032, T2PackerFieldType.String);
                AddPackerField(packer, 94, T2PackerFieldType.String);
                AddPackerField(packer, 142, T2PackerFieldType.String);
                AddPackerField(packer, 2732, T2PackerFieldType.Char);
                AddPackerField(packer, 1002, T2PackerFieldType.String);
                AddPackerField(packer, 1712, T2PackerFieldType.String);
                AddPackerField(packer, 1736, T2PackerFieldType.String);
                AddPackerField(packer, 456, T2PackerFieldType.Int);
                // Here amount (456, Int) comes before price (488, Double); the private-placement
                // message declares them the other way round, and each message's values follow its
                // own field order.
                AddPackerField(packer, 488, T2PackerFieldType.Double);
                AddPackerField(packer, 394, T2PackerFieldType.Char);
                AddPackerField(packer, 1328, T2PackerFieldType.String);
                AddPackerField(packer, 982, T2PackerFieldType.String);
                AddPackerField(packer, 8686, T2PackerFieldType.String);
                AddPackerField(packer, 8712, T2PackerFieldType.String);
                AddPackerField(packer, 8418, T2PackerFieldType.String);
                AddPackerField(packer, 8440, T2PackerFieldType.String);
                AddPackerField(packer, 4260, T2PackerFieldType.String);
                AddPackerField(packer, 612, T2PackerFieldType.String);
                AddPackerField(packer, 4240, T2PackerFieldType.String);
                AddPackerField(packer, 2712, T2PackerFieldType.String);
                AddPackerField(packer, 25404, T2PackerFieldType.Char);
                AddPackerField(packer, 8936, T2PackerFieldType.Int);
                AddPackerField(packer, 4280, T2PackerFieldType.String);
                AddPackerField(packer, 2790, T2PackerFieldType.String);
                AddPackerField(packer, 25468, T2PackerFieldType.String);
                // Called only after the whole field list is declared and before the first value is
                // added.
                RequestPacker.Invoke(packer, request);
                // The value order from here must mirror the field order above it exactly.
                packer.AddValue(requestId);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                // Sixth value, paired with field 4210 declared sixth above.
                packer.AddValue(stockAccount);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.StockName);
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.EntrustPrice);
                packer.AddValue(request.EntrustBs);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.BatchNo);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.QuoteNo);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
                packer.AddValue(request.CombiNo);
                packer.AddValue(request.RegisteSureFlag);
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.CreatTime);
                packer.AddValue(request.EntrustReference);
                packer.AddValue(request.RiskSignNo);
            }
        }

        // 私募买入/卖出申报
        private sealed class SecuprtEntrustCapture
        {
            /// <summary>
            /// Supplies the private-placement values; its buy/sell member is spelled EntrustBS,
            /// unlike EntrustBs on the normal order request.
            /// </summary>
            public SecuprtEntrustRequest request;
            public int requestId;
            public string stockAccount;

            /// <summary>
            /// Declares 29 fields and adds 29 values. It shares many ids with the normal order
            /// message but in a different order, so each value here is placed to match this
            /// method's own field list rather than EntrustCapture's.
            /// </summary>
            internal void PackSecuprtEntrust(IT2Packer packer)
            {
                HeaderPacker.Invoke(packer);
                AddPackerField(packer, 51254, T2PackerFieldType.Int);
                AddPackerField(packer, 5508, T2PackerFieldType.Char);
                AddPackerField(packer, 5540, T2PackerFieldType.String);
                AddPackerField(packer, 1690, T2PackerFieldType.Int);
                AddPackerField(packer, 3628, T2PackerFieldType.String);
                AddPackerField(packer, 142, T2PackerFieldType.String);
                AddPackerField(packer, 1032, T2PackerFieldType.String);
                AddPackerField(packer, 94, T2PackerFieldType.String);
                AddPackerField(packer, 2732, T2PackerFieldType.Char);
                AddPackerField(packer, 1002, T2PackerFieldType.String);
                // Declared eleventh, so stockAccount is the eleventh value below, right after
                // ExchangeType.
                AddPackerField(packer, 4210, T2PackerFieldType.String);
                AddPackerField(packer, 1712, T2PackerFieldType.String);
                AddPackerField(packer, 488, T2PackerFieldType.Double);
                AddPackerField(packer, 456, T2PackerFieldType.Int);
                AddPackerField(packer, 1328, T2PackerFieldType.String);
                AddPackerField(packer, 394, T2PackerFieldType.Char);
                // Double column with no counterpart in the normal order message; it receives
                // EntrustBalance.
                AddPackerField(packer, 9556, T2PackerFieldType.Double);
                AddPackerField(packer, 31564, T2PackerFieldType.String);
                AddPackerField(packer, 31592, T2PackerFieldType.String);
                AddPackerField(packer, 8686, T2PackerFieldType.String);
                AddPackerField(packer, 8712, T2PackerFieldType.String);
                AddPackerField(packer, 8418, T2PackerFieldType.String);
                AddPackerField(packer, 8440, T2PackerFieldType.String);
                AddPackerField(packer, 25404, T2PackerFieldType.Char);
                AddPackerField(packer, 8936, T2PackerFieldType.Int);
                AddPackerField(packer, 31620, T2PackerFieldType.String);
                AddPackerField(packer, 11486, T2PackerFieldType.String);
                AddPackerField(packer, 31650, T2PackerFieldType.String);
                AddPackerField(packer, 25468, T2PackerFieldType.String);
                // As in the other methods, this comes between the field list and the values.
                RequestPacker.Invoke(packer, request);
                packer.AddValue(requestId);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                // Matches field 4210, the eleventh declared above.
                packer.AddValue(stockAccount);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.EntrustPrice);
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.EntrustBS);
                // Seventeenth value, paired with the Double field 9556.
                packer.AddValue(request.EntrustBalance);
                packer.AddValue(request.PropSeatNo);
                packer.AddValue(request.PropSeatNo);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.RegisteSureFlag);
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.RelationName);
                packer.AddValue(request.CbpconferId);
                packer.AddValue(request.Relation_Tel);
                packer.AddValue(request.RiskSignNo);
            }
        }

        // 撤单
        private sealed class WithdrawCapture
        {
            /// <summary>
            /// Supplies the withdrawal values, including EntrustNo, which the order messages do not
            /// send.
            /// </summary>
            public WithdrawRequest request;
            public int requestId;
            public string stockAccount;

            /// <summary>
            /// Declares 22 fields and adds 22 values, reusing the header, login and
            /// client-information field ids of the order messages while dropping the stock code,
            /// price and amount columns.
            /// </summary>
            internal void PackWithdraw(IT2Packer packer)
            {
                HeaderPacker.Invoke(packer);
                AddPackerField(packer, 51254, T2PackerFieldType.Int);
                AddPackerField(packer, 5508, T2PackerFieldType.Char);
                AddPackerField(packer, 5540, T2PackerFieldType.String);
                AddPackerField(packer, 1690, T2PackerFieldType.Int);
                AddPackerField(packer, 3628, T2PackerFieldType.String);
                AddPackerField(packer, 4210, T2PackerFieldType.String);
                AddPackerField(packer, 1032, T2PackerFieldType.String);
                AddPackerField(packer, 94, T2PackerFieldType.String);
                AddPackerField(packer, 142, T2PackerFieldType.String);
                AddPackerField(packer, 2732, T2PackerFieldType.Char);
                // String field 346, present only in this message, pairs with EntrustNo, the
                // eleventh value below.
                AddPackerField(packer, 346, T2PackerFieldType.String);
                AddPackerField(packer, 1328, T2PackerFieldType.String);
                AddPackerField(packer, 1002, T2PackerFieldType.String);
                AddPackerField(packer, 8686, T2PackerFieldType.String);
                AddPackerField(packer, 8712, T2PackerFieldType.String);
                AddPackerField(packer, 8418, T2PackerFieldType.String);
                AddPackerField(packer, 8440, T2PackerFieldType.String);
                AddPackerField(packer, 612, T2PackerFieldType.String);
                AddPackerField(packer, 4240, T2PackerFieldType.String);
                AddPackerField(packer, 2712, T2PackerFieldType.String);
                AddPackerField(packer, 8936, T2PackerFieldType.Int);
                AddPackerField(packer, 4260, T2PackerFieldType.String);
                // Runs after the 22 fields are declared and before requestId is added.
                RequestPacker.Invoke(packer, request);
                packer.AddValue(requestId);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(stockAccount);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                // The eleventh value, filling field 346.
                packer.AddValue(request.EntrustNo);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
                packer.AddValue(request.CombiNo);
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.QuoteNo);
            }
        }

        // 两融交易申报
        private sealed partial class MarginEntrustCapture
        {
            /// <summary>
            /// Holds the same request id and stock account alongside a margin request, following
            /// the pattern of the other capture classes.
            /// </summary>
            public MarginEntrustRequest request;
            public int requestId;
            public string stockAccount;
        }
    }
}
