/*
 * Sends option trading requests over T2 packets and reads back the results. OptionQryEntrust runs
 * a paged order query as a loop of UfxFunction calls to function 362844. Three locals are captured
 * by its packer and unpacker delegates: pageFlag, positionStr and count. Each round sends the
 * cursor returned by the previous round and collects rows into a single reply. The two nested
 * packers fill the order and withdraw packets the same way: packSender, then the AddField
 * declarations, then packRequestSender, then one AddValue per declared field in declaration order.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{


    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Gathers every page of order rows into one Reply, so callers receive the combined list.
        /// Paging stops on the first error, or when the server stops flagging more data, or when a
        /// round returns fewer rows than the page size. Rows collected before a failure stay in
        /// reply.Result alongside the error.
        /// </summary>
        public async Task<Reply<OptionQryEntrustResponse>> OptionQryEntrust(OptionQryEntrustRequest request)
        {
            // Starts as '1' so the first round runs. The unpacker then overwrites it with each
            // row's value, so the last row of a round decides whether paging goes on.
            char pageFlag = '1';
            Reply<OptionQryEntrustResponse> reply = new Reply<OptionQryEntrustResponse>();
            // The page size is clamped to at least 1. Seeding count with it lets the loop
            // condition pass before any data arrives.
            int count = Math.Max(1, request.QueryRequestNum);
            // Paging cursor, sent empty in the first round. The unpacker replaces it with the
            // value read from the last row of each round.
            string positionStr = "";
            // Example with QueryRequestNum 50: a round returning 50 rows with pageFlag '1'
            // triggers another round from the new cursor. A round returning 20 rows ends the loop.
            // With QueryRequestNum 0 or below the threshold is 1, so paging continues while each
            // round returns at least one row.
            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so the loop condition sees only this round's row count. A
                // round with no rows leaves count at 0 and ends paging, even though pageFlag keeps
                // its earlier value.
                count = 0;
                // The next loop test reads count, pageFlag and reply.HasError. It therefore
                // depends on the unpacker or exception handler having run by the time this awaited
                // Call completes.
                await new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362844,
                    PackerHandler = delegate (IT2Packer packer)
                    {
                        // Sender data is packed before the field declarations. The same order is
                        // used in PackEntrust and PackWithdraw.
                        this.packSender(packer);
                        // The 24 declarations here are matched one-to-one by the 24 AddValue calls
                        // below, in the same order. Adding or moving a field means moving its
                        // value to the same position.
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15346), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8010), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15640), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1060), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15704), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15736), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15760), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15798), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(6116), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
                        // Called between the field declarations and the values, as in the other
                        // two packers.
                        this.packRequestSender(packer, request);
                        // BranchNo is packed twice: here for the first declared int field and
                        // again for the fourth.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // A fixed character fills the eighth, char-typed field. The same constant
                        // sits in this position in all three packers.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.SortDirection);
                        packer.AddValue(request.QueryKind);
                        packer.AddValue(request.EntrustNo);
                        packer.AddValue(request.QueryType);
                        // This fills the field whose number the unpacker later reads back into
                        // positionStr. That field is how the cursor travels from one round's reply
                        // to the next round's request.
                        packer.AddValue(positionStr);
                        // The raw QueryRequestNum is sent, not the clamped value used in the loop
                        // test.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = delegate (IT2UnPacker unpacker)
                    {
                        // Reads every row of this round's reply and appends each one to the shared
                        // reply.Result.
                        while (!unpacker.IsEOF)
                        {
                            // If a row lacks this field, the default '1' means more data. Paging
                            // then continues as long as the round also filled a whole page.
                            pageFlag = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(17582), '1');
                            OptionQryEntrustResponse item = new OptionQryEntrustResponse();
                            item.InitDate = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1356));
                            // This raw value is replaced by the FormatEntrustNo result before the
                            // item is stored.
                            item.EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(346));
                            item.ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002));
                            item.FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032));
                            item.OptionCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1060));
                            item.StockCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712));
                            item.EntrustBS = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(394));
                            item.EntrustOC = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(1086));
                            // Rows without this field get '0' instead of the GetChar default used
                            // by the other char reads.
                            item.CoveredFlag = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(1110), '0');
                            item.EntrustAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(456));
                            item.EntrustPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(1138));
                            item.BusinessAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(550));
                            item.BusinessPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(1240));
                            item.WithdrawAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(2756));
                            item.EntrustStatus = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(518));
                            item.CancelInfo = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1466));
                            item.ReportTime = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1280));
                            item.EntrustDate = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(3222));
                            item.EntrustTime = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(584));
                            item.EntrustProp = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328));
                            // Kept in a captured local, not on the item. A later row overwrites
                            // it, so the next request resumes from the last row read.
                            positionStr = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536));
                            // Formatted with the row's own ExchangeType, so ExchangeType must be
                            // read first.
                            item.EntrustNo = this.FormatEntrustNo(item.EntrustNo, item.ExchangeType);
                            reply.Result.Add(item);
                            unpacker.Next();
                            // Counts rows for this round only. The loop test compares the count
                            // against the page size.
                            count++;
                        }
                    },
                    ExceptionHandler = delegate (Exception ex)
                    {
                        // Records the message on the reply. This makes HasError true, which ends
                        // the paging loop after Call returns.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            return reply;
        }

        /// 期权报单
        private sealed partial class OptionEntrustContext
        {
            /// <summary>
            /// Fills an option order packet from the context's request and stockAccount, using Api
            /// for the sender helpers. It declares 30 fields and appends 30 values in matching
            /// order. StockCode is declared before OptionCode here, the reverse of the query, and
            /// the values follow this file's own order.
            /// </summary>
            internal void PackEntrust(IT2Packer packer)
            {
                Api.packSender(packer);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15346), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8010), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1060), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(456), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1138), T2PackerFieldType.Double, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1086), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1110), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.String, 16000000, 4);
                // This char field carries request.OptionType, packed as the twentieth value.
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15374), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
                // The trailing fields carry account, asset and combination identifiers, the quote
                // number, stockAccount and CreateTime, in that order.
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4260), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15640), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4280), T2PackerFieldType.String, 16000000, 4);
                Api.packRequestSender(packer, request);
                // As in the query, BranchNo fills both the first and the fourth declared field.
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                // This is the same fixed character in the eighth position as in the query and the
                // withdraw packer.
                packer.AddValue('2');
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.OptionCode);
                packer.AddValue(request.EntrustAmount);
                // EntrustPrice is declared as a Double field, while EntrustAmount before it is an
                // Int.
                packer.AddValue(request.EntrustPrice);
                packer.AddValue(request.EntrustBS);
                packer.AddValue(request.EntrustOC);
                packer.AddValue(request.CoveredFlag);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.OptionType);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
                packer.AddValue(request.CombiNo);
                packer.AddValue(request.QuoteNo);
                // stockAccount comes from the context, not from the request. It is the only value
                // here that does not come from the request or the fixed character.
                packer.AddValue(stockAccount);
                // CreateTime fills the last declared string field. Dropping it would leave the
                // thirtieth field without a value.
                packer.AddValue(request.CreateTime);
            }
        }

        /// 期权撤单
        private sealed class OptionWithdrawPacker
        {
            /// <summary>
            /// Supplies packSender and packRequestSender, which run before and between this
            /// packer's own fields.
            /// </summary>
            public OptionPTradeApi Api;
            /// <summary>
            /// The withdraw request whose values fill the packet.
            /// </summary>
            public OptionWithdrawRequest request;
            /// <summary>
            /// Packed last, after the request's identifiers.
            /// </summary>
            public string stockAccount;

            /// <summary>
            /// Fills an option withdraw packet with 19 declared fields and 19 values in matching
            /// order. The order to withdraw is identified by EntrustNo and ExchangeType. EntrustNo
            /// is the value the query reads back from the same field number.
            /// </summary>
            internal void PackWithdraw(IT2Packer packer)
            {
                Api.packSender(packer);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15346), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8010), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                // This field number is the one OptionQryEntrust reads into EntrustNo. Here it is
                // filled from request.EntrustNo, in the eleventh value position.
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(346), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.String, 16000000, 4);
                // The last declared field receives stockAccount, after AccountCode and AssetNo.
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(15640), T2PackerFieldType.String, 16000000, 4);
                Api.packRequestSender(packer, request);
                // As in the other packers, BranchNo fills both the first and the fourth declared
                // field.
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue('2');
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                // EntrustNo comes right after AssetProp, matching the declaration of its field
                // before the exchange type field.
                packer.AddValue(request.EntrustNo);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
                // stockAccount fills the nineteenth and final field. A missing value here would
                // leave the packet with fewer values than fields.
                packer.AddValue(stockAccount);
            }
        }
    }
}
