/*
 * Runs three margin-trading queries against the trade system through UFX function calls on
 * SysNodeId and turns the returned rows into reply objects. Each query builds a UfxFunction whose
 * packer handler declares the header and fields, then adds values in that same field order, and
 * whose unpacker handler walks the rows into reply.Result. Any exception message is recorded on
 * the reply instead of being thrown. Only the compact-apply query pages: it repeats the call,
 * sending the last row's position string as a cursor, while pages keep coming back with rows.
 */
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Pages through the results by calling function 362886 in a loop. The handlers write to
        /// positionStr, pageFlag and count, which the loop condition reads after each awaited call.
        /// Rows from every page accumulate in the one reply, so the caller gets the whole set at
        /// once.
        /// </summary>
        public async Task<Reply<MarginCompactApplyQryResponse>> QueryMarginCompactApply(MarginCompactApplyQryRequest request)
        {
            // This is the paging cursor, shared with both handlers through the closure. It is
            // empty for the first page and then holds the position string of the last row
            // received.
            string positionStr;
            // This starts at '1' so the first pass of the loop always runs when count allows it.
            char pageFlag = '1';
            var reply = new Reply<MarginCompactApplyQryResponse>();
            // This is seeded with the requested page size. If QueryRequestNum is 0 or negative,
            // the loop never runs and an empty reply is returned without any call.
            var count = request.QueryRequestNum;

            positionStr = "";
            // Paging continues only while there is no error, the last row's flag is '1', and the
            // previous page returned at least one row. For example, with QueryRequestNum 50, a
            // first page of 50 rows whose last flag is '1' triggers a second call. If that second
            // call returns 0 rows, count stays 0 and the loop ends.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Count is reset before each call so that it counts only the rows of this page,
                // not the running total.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362886,
                    PackerHandler = packer =>
                    {
                        // The account's fields as the rule query below sends them, and the page's
                        // cursor (the last row's position string) and size.
                        HeaderPacker(packer);
                        packer.AddField(PTradeConstant.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(PTradeConstant.OpStation, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(PTradeConstant.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(PTradeConstant.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(PTradeConstant.UserToken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(PTradeConstant.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(PTradeConstant.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(PTradeConstant.Password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(PTradeConstant.PositionStr, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(PTradeConstant.RequestNum, T2PackerFieldType.Int, 16000000, 4);
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // This is the cursor from the previous page, or empty on the first call.
                        packer.AddValue(positionStr);
                        // Every page asks for the same number of rows, the value the caller
                        // requested.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Every row of the page is read until EOF, so a page may add more or fewer
                        // rows than were requested.
                        while (!unpacker.IsEOF)
                        {
                            // This is overwritten on each row, so only the last row's flag steers
                            // the loop. A row without the field yields '1', which keeps paging
                            // going.
                            pageFlag = unpacker.GetChar(PTradeConstant.PositionFlag, '1');


                            // Char fields default to '0' when absent. IsChecked always starts
                            // false for a freshly read row.
                            var item = new MarginCompactApplyQryResponse
                            {
                                IsChecked = false,
                                OpenDate = unpacker.GetInt(PTradeConstant.OpenDate),
                                RetEndDate = unpacker.GetInt(PTradeConstant.RetEndDate),
                                CompactType = unpacker.GetChar(PTradeConstant.CompactType, '0'),
                                StockCode = unpacker.GetStr(PTradeConstant.StockCode),
                                StockName = unpacker.GetStr(PTradeConstant.StockName),
                                EntrustBalance = unpacker.GetDouble(PTradeConstant.EntrustBalance),
                                BusinessAmount = unpacker.GetInt(PTradeConstant.BusinessAmount),
                                BusinessBalance = unpacker.GetDouble(PTradeConstant.BusinessBalance),
                                RepaidInterest = unpacker.GetDouble(PTradeConstant.RepaidInterest),
                                RepaidAmount = unpacker.GetInt(PTradeConstant.RepaidAmount),
                                RepaidBalance = unpacker.GetDouble(PTradeConstant.RepaidBalance),
                                TodayRepaidBalance = unpacker.GetDouble(PTradeConstant.TodayRepaidBalance),
                                RealCompactBalance = unpacker.GetDouble(PTradeConstant.RealCompactBalance),
                                RealCompactInterest = unpacker.GetDouble(PTradeConstant.RealCompactInterest),
                                ExchangeType = unpacker.GetStr(PTradeConstant.ExchangeType),
                                CompactId = unpacker.GetStr(PTradeConstant.CompactId),
                                StockAccount = unpacker.GetStr(PTradeConstant.StockAccount),
                                CompactPostponeStatus = unpacker.GetChar(PTradeConstant.CompactPostponeStatus, '0'),
                                PositionStr = unpacker.GetStr(PTradeConstant.PositionStr)
                            };
                            // The cursor advances to this row's position, so after the loop it
                            // names the last row of the page.
                            positionStr = item.PositionStr;
                            reply.Result.Add(item);

                            // Without this Next the EOF test would never change and the loop would
                            // not end.
                            unpacker.Next();

                            // This row count is what lets the outer loop see an empty page and
                            // stop.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The loop checks reply.HasError before requesting another page. Rows from
                        // earlier pages stay in Result next to the error.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                // An empty cursor would make the next call start again from the first page and
                // return the same rows. The loop therefore stops here even when the flag asked for
                // more.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // The result holds the rows of all pages fetched, in the order the pages and rows
            // arrived.
            return reply;

        }
        /// <summary>
        /// Makes one call to function 362888 with no paging. It keeps only rows whose function
        /// number is 103, 118, 122 or 123 and drops every other row. Each kept row becomes a rule
        /// entry in the reply.
        /// </summary>
        public async Task<Reply<MarginCompactRuleQryResponse>> QueryMarginCompactRule(MarginCompactRuleQryRequest request)
        {
            var reply = new Reply<MarginCompactRuleQryResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362888,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(PTradeConstant.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(PTradeConstant.OpStation, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientId, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.UserToken, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(PTradeConstant.FundAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.Password, T2PackerFieldType.String, 16000000, 4);
                    // Unlike the compact-apply query, this one also sends Status and the client
                    // identity fields. The AddValue calls below follow the same order as these
                    // fields.
                    packer.AddField(PTradeConstant.Status, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientIP, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.Status);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Every row is visited, but only the listed function numbers produce a result
                    // item.
                    while (!unpacker.IsEOF)
                    {
                        // Each row's function number decides whether it is kept. The same field is
                        // read again below as RuleId.
                        int funcNo = unpacker.GetInt(PTradeConstant.FunctionNo);
                        switch (funcNo)
                        {
                            case 103:
                            case 118:
                            case 122:
                            case 123:
                                break;
                            // Any other number, such as 200, skips the row. The row must be
                            // advanced before continue, or the loop would test the same row
                            // forever.
                            default:
                                unpacker.Next();
                                continue;
                        }
                        var item = new MarginCompactRuleQryResponse
                        {
                            RuleId = unpacker.GetInt(PTradeConstant.FunctionNo),
                            RuleName = unpacker.GetStr(PTradeConstant.FunctionName),
                            Status = unpacker.GetChar(PTradeConstant.Status, '0'),
                            ChkValue = unpacker.GetInt(PTradeConstant.ChkValue),
                            PositionStr = unpacker.GetStr(PTradeConstant.PositionStr)
                        };
                        // Items keep the server's row order, minus the filtered-out rows.
                        reply.Result.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Rows already added before the exception stay in Result next to the error
                    // message.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // On an empty answer or when no row matches, this returns an empty Result with no
            // error.
            return reply;
        }
        /// <summary>
        /// Makes one call to function 362885 with no cursor and no paging. Every returned row is
        /// mapped into a debt-change entry without any filtering. The request sends the account
        /// fields plus the client identity fields, and no page size.
        /// </summary>
        public async Task<Reply<MarginDebtsChangeQryResponse>> QueryMarginDebtsChange(MarginDebtsChangeQryRequest request)
        {
            var reply = new Reply<MarginDebtsChangeQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362885,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField(PTradeConstant.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(PTradeConstant.OpStation, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientId, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.UserToken, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(PTradeConstant.FundAccount, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.Password, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(PTradeConstant.ClientIP, T2PackerFieldType.String, 16000000, 4);
                    // The AddValue calls below must follow this declaration order one for one,
                    // with RequestPacker running between the two lists.
                    packer.AddField(PTradeConstant.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Each row becomes exactly one result item, so Result.Count equals the number
                    // of rows returned.
                    while (!unpacker.IsEOF)
                    {
                        var item = new MarginDebtsChangeQryResponse
                        {
                            CompactId = unpacker.GetStr(PTradeConstant.CompactId),
                            FundAccount = unpacker.GetStr(PTradeConstant.FundAccount),
                            ClientName = unpacker.GetStr(PTradeConstant.ClientName),
                            StockAccount = unpacker.GetStr(PTradeConstant.StockAccount),
                            ExchangeType = unpacker.GetStr(PTradeConstant.ExchangeType),
                            StockCode = unpacker.GetStr(PTradeConstant.StockCode),
                            EntrustDate = unpacker.GetInt(PTradeConstant.EntrustDate),
                            EntrustTime = unpacker.GetInt(PTradeConstant.EntrustTime),
                            EntrustNo = unpacker.GetStr(PTradeConstant.EntrustNo),
                            DebtSerialNo = unpacker.GetStr(PTradeConstant.Response_595),
                            DebtInterest = unpacker.GetDouble(PTradeConstant.Response_808),
                            RecordCount = unpacker.GetInt(PTradeConstant.Response_9146),
                            DebtPrincipal = unpacker.GetDouble(PTradeConstant.Response_1234),
                            DebtDirection = unpacker.GetStr(PTradeConstant.Response_730),
                            ChangeReason = unpacker.GetStr(PTradeConstant.Response_683),
                            ChangeTypeName = unpacker.GetStr(PTradeConstant.Response_1887),
                            ChangeDate = unpacker.GetInt(PTradeConstant.Response_528),
                            ChangeAmount = unpacker.GetDouble(PTradeConstant.Response_524),
                            RepayableAmount = unpacker.GetDouble(PTradeConstant.Response_1335),
                            RepaidAmount = unpacker.GetDouble(PTradeConstant.Response_1336),
                            SettlementStatus = unpacker.GetStr(PTradeConstant.Response_1709),
                            ContractNo = unpacker.GetStr(PTradeConstant.Response_2525),
                            InterestRate = unpacker.GetDouble(PTradeConstant.Response_9132),
                            ChangeTime = unpacker.GetInt(PTradeConstant.Response_684),
                            PenaltyAmount = unpacker.GetDouble(PTradeConstant.Response_1237),
                            AccruedInterest = unpacker.GetDouble(PTradeConstant.Response_1315),
                            DebtBalance = unpacker.GetDouble(PTradeConstant.Response_1320),
                            DebtCost = unpacker.GetDouble(PTradeConstant.Response_1319)
                        };
                        reply.Result.Add(item);
                        // Advancing is what moves the loop toward EOF.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The error is recorded on the reply rather than thrown, so callers must check
                    // the reply for it.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // An empty answer yields an empty Result, and the reply carries an error only if the
            // call raised one.
            return reply;
        }
    }
}
