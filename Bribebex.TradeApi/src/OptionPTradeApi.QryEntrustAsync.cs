/*
 * Two asynchronous queries fetch entrust records and collect them into one Reply by calling a
 * UfxFunction repeatedly until paging ends. In each round, PackerHandler builds the request
 * packet: sender fields first, then a field list and a value list in matching order. After Call is
 * awaited, UnPackerHandler turns each returned row into an OptionQryEntrustResponse and appends it
 * to reply.Result. ExceptionHandler records any failure on the reply, which also stops the loop.
 * OptionQryEntrustAsync uses function 362853 and sends filter and paging fields, while
 * OptionQryTodayEntrustAsync uses function 336210, sends only identity and client fields, and
 * reads a different set of columns.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;
using FieldNames = FieldNameTable.FieldNames;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权交易API实现类(P柜)，提供P柜的具体业务接口实现
    /// </summary>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {


        /// <summary>
        /// Returns the rows from every round in one reply. Rows gathered before a failing round
        /// stay in reply.Result, so a reply can carry an error together with a partial list.
        /// </summary>
        public async Task<Reply<OptionQryEntrustResponse>> OptionQryEntrustAsync(OptionQryEntrustRequest request)
        {
            var reply = new Reply<OptionQryEntrustResponse>();
            // When a round returns no rows, the flag keeps its previous value, but count is then 0
            // and the row check in the loop condition stops paging anyway.
            var pageFlag = '1';
            var count = request.QueryRequestNum;
            // The packer lambda captures this variable and sends it as the position field on every
            // round, using its value at the moment each packet is built.
            var positionStr = "";
            // The loop repeats only while no error is recorded, the last row's page flag is '1',
            // and the round returned at least max(1, QueryRequestNum) rows. For example, with
            // QueryRequestNum 50, a round of 50 rows flagged '1' triggers another call, while a
            // round of 30 rows stops. With QueryRequestNum 0 the bound becomes 1, so any non-empty
            // round flagged '1' repeats.
            do
            {
                // Resetting count here makes it measure only the current round's rows, which the
                // loop condition compares against the page size.
                count = 0;
                // Each round builds a fresh UfxFunction whose handlers are lambdas that write into
                // this method's local pageFlag, count and reply.
                await new UfxFunction(t2DataHandler, SysNodeId)
                {
                    FunctionNo = 362853,
                    PackerHandler = (packer) =>
                    {
                        // packSender adds the sender fields ahead of the query's own field
                        // declarations.
                        packSender(packer);
                        packer.AddField(FieldNames.Get(15346), T2PackerFieldType.Int, 16000000, 4);   //branch_no
                        packer.AddField(FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);   //op_entrust_way
                        packer.AddField(FieldNames.Get(5540), T2PackerFieldType.Str, 16000000, 4);    //op_station
                        packer.AddField(FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);    //flow_branch_no
                        packer.AddField(FieldNames.Get(3628), T2PackerFieldType.Str, 16000000, 4);    //client_id
                        packer.AddField(FieldNames.Get(1032), T2PackerFieldType.Str, 16000000, 4);    //fund_account
                        packer.AddField(FieldNames.Get(94), T2PackerFieldType.Str, 16000000, 4);      //password
                        packer.AddField(FieldNames.Get(8010), T2PackerFieldType.Char, 16000000, 4);   //password_type
                        packer.AddField(FieldNames.Get(142), T2PackerFieldType.Str, 16000000, 4);     //user_token
                        packer.AddField(FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);   //asset_prop
                        packer.AddField(FieldNames.Get(1002), T2PackerFieldType.Str, 16000000, 4);    //exchange_type
                        packer.AddField(FieldNames.Get(15640), T2PackerFieldType.Str, 16000000, 4);   //option_account
                        packer.AddField(FieldNames.Get(1060), T2PackerFieldType.Str, 16000000, 4);    //option_code
                        packer.AddField(FieldNames.Get(1712), T2PackerFieldType.Str, 16000000, 4);    //stock_code
                        packer.AddField(FieldNames.Get(15704), T2PackerFieldType.Char, 16000000, 4);  //sort direction
                        packer.AddField(FieldNames.Get(15736), T2PackerFieldType.Char, 16000000, 4);  //query kind
                        packer.AddField(FieldNames.Get(15760), T2PackerFieldType.Int, 16000000, 4);   //entrust_no
                        packer.AddField(FieldNames.Get(15798), T2PackerFieldType.Char, 16000000, 4);  //query type
                        packer.AddField(FieldNames.Get(3536), T2PackerFieldType.Str, 16000000, 4);    //position str
                        packer.AddField(FieldNames.Get(6116), T2PackerFieldType.Int, 16000000, 4);    //query_request_num
                        packer.AddField(FieldNames.Get(8686), T2PackerFieldType.Str, 16000000, 4);    //client_guid
                        packer.AddField(FieldNames.Get(8712), T2PackerFieldType.Str, 16000000, 4);    //client_info
                        packer.AddField(FieldNames.Get(8418), T2PackerFieldType.Str, 16000000, 4);    //client_ip
                        packer.AddField(FieldNames.Get(8440), T2PackerFieldType.Str, 16000000, 4);    //client_mac

                        // Values must follow the AddField declarations above one for one and in
                        // the same order, so adding or moving a field requires the same change in
                        // both lists. packRequestSender comes first, mirroring packSender before
                        // the fields.
                        packRequestSender(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        // BranchNo is sent a second time to fill flow_branch_no, the fourth
                        // declared field.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // password_type is a fixed literal rather than a value taken from the
                        // request.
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
                        packer.AddValue(positionStr);
                        // QueryRequestNum is sent as query_request_num on every round and is also
                        // the threshold the loop condition checks the row count against.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Reads rows until IsEOF, with Next advancing one row per item.
                        while (!unpacker.IsEOF)
                        {
                            // The page flag is read from every row and defaults to '1' when the
                            // field is absent. Because each row overwrites it, only the last row's
                            // value reaches the loop condition.
                            pageFlag = unpacker.GetChar(FieldNames.Get(17582), '1');
                            var item = new OptionQryEntrustResponse();
                            item.EntrustNo = unpacker.GetStr(FieldNames.Get(346));
                            item.ExchangeType = unpacker.GetStr(FieldNames.Get(1002));
                            item.FundAccount = unpacker.GetStr(FieldNames.Get(1032));
                            item.OptionCode = unpacker.GetStr(FieldNames.Get(1060));
                            item.StockCode = unpacker.GetStr(FieldNames.Get(1712));
                            // CoveredFlag defaults to '0' when the field is missing; the other
                            // char reads here pass no default.
                            item.CoveredFlag = unpacker.GetChar(FieldNames.Get(1110), '0');
                            item.EntrustAmount = unpacker.GetInt(FieldNames.Get(456));
                            item.EntrustStatus = unpacker.GetChar(FieldNames.Get(518));
                            item.CancelInfo = unpacker.GetStr(FieldNames.Get(1466));
                            item.EntrustTime = unpacker.GetInt(FieldNames.Get(584));
                            item.EntrustDate = unpacker.GetInt(FieldNames.Get(3222));
                            // Items from all rounds append to the same list, so results accumulate
                            // in the order they arrive.
                            reply.Result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Only the exception message is kept; setting it makes HasError true,
                        // which ends the do-while after this round.
                        reply.SetError(ex.Message);
                    },
                }.Call();
            } while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum));
            return reply;
        }

        /// <summary>
        /// Uses the same paging loop as OptionQryEntrustAsync, but its packet has no filter,
        /// position or page-size fields. QueryRequestNum still sets the row threshold in the loop
        /// condition. It reads EntrustBS and InitDate where the other query reads OptionCode,
        /// CoveredFlag and EntrustDate.
        /// </summary>
        public async Task<Reply<OptionQryEntrustResponse>> OptionQryTodayEntrustAsync(OptionQryEntrustRequest request)
        {
            var reply = new Reply<OptionQryEntrustResponse>();
            var pageFlag = '1';
            var count = request.QueryRequestNum;
            // Stops once an error is recorded, the last row's flag is not '1', or a round returns
            // fewer than max(1, QueryRequestNum) rows. For example, with QueryRequestNum 20, a
            // 20-row round flagged '1' calls again.
            do
            {
                // Resetting count here makes it hold only this round's row count.
                count = 0;
                await new UfxFunction(t2DataHandler, SysNodeId)
                {
                    FunctionNo = 336210,
                    PackerHandler = (packer) =>
                    {
                        packSender(packer);
                        packer.AddField(FieldNames.Get(15346), T2PackerFieldType.Int, 16000000, 4);   //branch_no
                        packer.AddField(FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);   //op_entrust_way
                        packer.AddField(FieldNames.Get(5540), T2PackerFieldType.Str, 16000000, 4);    //op_station
                        packer.AddField(FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);    //flow_branch_no
                        packer.AddField(FieldNames.Get(3628), T2PackerFieldType.Str, 16000000, 4);    //client_id
                        packer.AddField(FieldNames.Get(1032), T2PackerFieldType.Str, 16000000, 4);    //fund_account
                        packer.AddField(FieldNames.Get(94), T2PackerFieldType.Str, 16000000, 4);      //password
                        packer.AddField(FieldNames.Get(8010), T2PackerFieldType.Char, 16000000, 4);   //password_type
                        packer.AddField(FieldNames.Get(142), T2PackerFieldType.Str, 16000000, 4);     //user_token
                        packer.AddField(FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);   //asset_prop
                        packer.AddField(FieldNames.Get(8686), T2PackerFieldType.Str, 16000000, 4);    //client_guid
                        packer.AddField(FieldNames.Get(8712), T2PackerFieldType.Str, 16000000, 4);    //client_info
                        packer.AddField(FieldNames.Get(8418), T2PackerFieldType.Str, 16000000, 4);    //client_ip
                        packer.AddField(FieldNames.Get(8440), T2PackerFieldType.Str, 16000000, 4);    //client_mac

                        // Values follow the fourteen AddField declarations above in order.
                        // BranchNo appears twice, for branch_no and flow_branch_no, and
                        // password_type is the same fixed '2'.
                        packRequestSender(packer, request);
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
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The same flag rule applies: it defaults to '1' when missing, and
                            // only the last row of the round decides whether paging continues.
                            pageFlag = unpacker.GetChar(FieldNames.Get(17582), '1');
                            var item = new OptionQryEntrustResponse();
                            item.FundAccount = unpacker.GetStr(FieldNames.Get(1032));
                            item.EntrustNo = unpacker.GetStr(FieldNames.Get(346));
                            item.ExchangeType = unpacker.GetStr(FieldNames.Get(1002));
                            item.StockCode = unpacker.GetStr(FieldNames.Get(1712));
                            item.EntrustBS = unpacker.GetChar(FieldNames.Get(16382));
                            item.EntrustAmount = unpacker.GetInt(FieldNames.Get(456));
                            item.EntrustStatus = unpacker.GetChar(FieldNames.Get(518));
                            item.InitDate = unpacker.GetInt(FieldNames.Get(1356));
                            item.CancelInfo = unpacker.GetStr(FieldNames.Get(1466));
                            item.EntrustTime = unpacker.GetInt(FieldNames.Get(584));
                            // Rows from every round accumulate in one reply.Result.
                            reply.Result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Recording the message sets HasError, which ends the loop while keeping
                        // rows already collected.
                        reply.SetError(ex.Message);
                    },
                }.Call();
            } while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum));
            return reply;
        }


    }
}
