/*
 * Runs paged queries for deal and entrust records through UfxFunction calls and gathers every page
 * into one Reply. Each query pairs a context object with a state machine. The context packs the
 * request fields, parses response rows into the reply and keeps the last row's position string.
 * The state machine creates one UfxFunction per page, attaches the context's handlers and awaits
 * the call. The context's count and positionStr link the two: the loop resets count before each
 * call, the row parser raises it and stores the position, and the next packed request sends that
 * position back.
 */
using FieldNameTable;
namespace Bribebex.TradeApi
{
    using TORREBEX.Communication;
    using TORREBEX.WPF.Core;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class FutuPTradeApi : IFutuApi, ITradeApi
    {
        private sealed partial class DealQueryContext
        {
            /// <summary>
            /// The caller's query parameters. They are packed unchanged on every page; only
            /// positionStr differs from one page to the next.
            /// </summary>
            public FutuQryDealRequest request;
            /// <summary>
            /// The paging position that is sent with the next request. It starts empty for the
            /// first page, and OnDealRecords overwrites it with each row it reads, so it ends up
            /// holding the last row's value.
            /// </summary>
            public string positionStr;
            /// <summary>
            /// One reply shared by every page. Rows from all pages are appended to its Result in
            /// arrival order, and an error set here stops further paging.
            /// </summary>
            public Reply<FutuQryDealResponse> reply;
            /// <summary>
            /// Rows received in the current page. The paging loop compares this against
            /// QueryRequestNum to decide whether another page exists.
            /// </summary>
            public int count;
            /// <summary>
            /// Delegates are created on the first page and then reused, so each query builds each
            /// handler only once.
            /// </summary>
            public Action<IT2Packer> packerHandler;
            public Action<IT2UnPacker> unpackerHandler;
            public Action<Exception> exceptionHandler;

            /// <summary>
            /// Packs one page of the deal query: the fields of QryDeal, with the position of the
            /// previous page's last row.
            /// </summary>
            internal void PackDealRequest(IT2Packer packer)
            {
                // Declares the fifteen request columns. The values below are added positionally in
                // the same order, so inserting, removing or moving a field here needs the matching
                // AddValue change.
                packer.AddField("chOpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("chOpStation", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vBranchNo", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("chClientId", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vFundAccount", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("chPassword", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vUserToken", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("chAssetProp", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("chExchangeType", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vContractCode", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vEntrustNo", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vQueryRequestNum", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("vPositionStr", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vAccountCode", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("vAssetNo", T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.ContractCode);
                packer.AddValue(request.EntrustNo);
                packer.AddValue(request.QueryRequestNum);
                // The only value that changes between pages. It is empty on the first call and
                // afterwards holds the position of the previous page's last row.
                packer.AddValue(positionStr);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
            }

            /// <summary>
            /// Reads every row of one response page. Each row becomes a FutuQryDealResponse, is
            /// appended to the shared reply and raises count by one. A page with no rows leaves
            /// count at zero, and that ends the paging loop.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void OnDealRecords(IT2UnPacker unpacker)
            {
                while (!unpacker.IsEOF)
                {
                    FutuQryDealResponse i = new FutuQryDealResponse();
                    // Missing string columns become empty strings, missing char columns '0', and
                    // numeric columns 0. The exceptions are TimeCondition and VolumeCondition,
                    // which default to 3.
                    i.HSFlag = true;
                    i.ExchangeType = unpacker.GetStr(FieldNames.Get(292), string.Empty);
                    i.ContractCode = unpacker.GetStr(FieldNames.Get(324), string.Empty);
                    i.BusinessId = unpacker.GetStr(FieldNames.Get(740), string.Empty);
                    i.HedgeType = unpacker.GetChar(FieldNames.Get(370), '0');
                    i.EntrustBS = unpacker.GetChar(FieldNames.Get(394), '0');
                    i.FuturesDirection = unpacker.GetChar(FieldNames.Get(418), '0');
                    i.BusinessPrice = unpacker.GetDouble(FieldNames.Get(766), 0.0);
                    i.BusinessAmount = unpacker.GetInt(FieldNames.Get(550), 0);
                    i.EntrustNo = unpacker.GetStr(FieldNames.Get(346), string.Empty);
                    i.BusinessTime = unpacker.GetInt(FieldNames.Get(808));
                    i.AccountCode = unpacker.GetStr(FieldNames.Get(612), string.Empty);
                    i.AssetNo = unpacker.GetStr(FieldNames.Get(4240), string.Empty);
                    i.TimeCondition = unpacker.GetInt(FieldNames.Get(640), 3);
                    i.VolumeCondition = unpacker.GetInt(FieldNames.Get(672), 3);
                    i.FexMinVolume = unpacker.GetInt(FieldNames.Get(708), 0);
                    // Overwritten on every row, so after the page only the last row's position
                    // remains for the next request.
                    this.positionStr = unpacker.GetStr(FieldNames.Get(3536), string.Empty);
                    this.reply.Result.Add(i);
                    // Advances the unpacker before counting. Without this IsEOF would never become
                    // true and the loop would not end.
                    unpacker.Next();
                    int j = this.count;
                    this.count = j + 1;
                }
            }

            /// <summary>
            /// Records the failure on the shared reply instead of throwing. The loop's HasError
            /// check then stops any further pages, and the rows gathered so far stay in Result.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void OnDealError(Exception ex)
            {
                this.reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Drives the deal query as an awaitable sequence of page calls. The builder produces the
        /// Reply task, and State records whether MoveNext is starting fresh or resuming after an
        /// await.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct DealQueryStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// 0 means MoveNext is resuming after a pending page call; any other value before
            /// completion starts a fresh query. It is set to -1 while running and to -2 once a
            /// result or exception has been delivered.
            /// </summary>
            public int State;
            public AsyncTaskMethodBuilder<Reply<FutuQryDealResponse>> Builder;
            public FutuQryDealRequest request;
            /// <summary>
            /// Created on the first MoveNext. It persists across awaits because the builder keeps
            /// this struct alive between resumptions.
            /// </summary>
            private FutuPTradeApi.DealQueryContext Context;
            public FutuPTradeApi Owner;
            /// <summary>
            /// Holds the pending page call while the machine is suspended. It is cleared on resume
            /// so the finished task is not kept.
            /// </summary>
            private TaskAwaiter Awaiter;
            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.MoveNext()
            {
                int state = this.State;
                FutuPTradeApi owner = this.Owner;
                Reply<FutuQryDealResponse> result;
                try
                {
                    TaskAwaiter awaiter;
                    // Resuming after an awaited page: GetResult rethrows any fault from the call,
                    // and control then falls into the loop test with count as the unpacker left
                    // it.
                    if (state == 0)
                    {
                        awaiter = this.Awaiter;
                        this.Awaiter = default(TaskAwaiter);
                        this.State = -1;
                        awaiter.GetResult();
                    }
                    else
                    {
                        // Starts a fresh query with an empty reply and an empty position.
                        this.Context = new FutuPTradeApi.DealQueryContext();
                        this.Context.request = this.request;
                        this.Context.reply = new Reply<FutuQryDealResponse>();
                        // Seeding count to at least 1 makes the loop test pass once. For example,
                        // QueryRequestNum 0 gives count 1 against a threshold of 1.
                        this.Context.count = Math.Max(1, this.Context.request.QueryRequestNum);
                        this.Context.positionStr = string.Empty;
                    }
                    // Paging loop: the first pass always runs because count was seeded with
                    // QueryRequestNum. A further page is requested only when the last page
                    // returned at least QueryRequestNum rows, and the loop stops on any error.
                    // With QueryRequestNum 50, pages of 50, 50 and 12 rows give three calls and
                    // 112 results. If QueryRequestNum is zero or negative, a further page is
                    // requested only while the last page returned rows, so an empty page ends it.
                    while (!this.Context.reply.HasError && this.Context.count >= Math.Max(1, this.Context.request.QueryRequestNum))
                    {
                        // Reset before each call so that count reflects only the rows of the page
                        // about to be read.
                        this.Context.count = 0;
                        // A new function object is built for each page, bound to the owner's
                        // transport and node id.
                        UfxFunction function = new UfxFunction(owner.Transport, owner.SysNodeId);
                        function.FunctionNo = 362864;
                        function.PackerHandler = (this.Context.packerHandler ?? (this.Context.packerHandler = new Action<IT2Packer>(this.Context.PackDealRequest)));
                        function.UnPackerHandler = (this.Context.unpackerHandler ?? (this.Context.unpackerHandler = new Action<IT2UnPacker>(this.Context.OnDealRecords)));
                        function.ExceptionHandler = (this.Context.exceptionHandler ?? (this.Context.exceptionHandler = new Action<Exception>(this.Context.OnDealError)));
                        // Packing, unpacking and error reporting all happen through the handlers
                        // during this call. The loop reads only the context state they leave
                        // behind.
                        awaiter = function.Call().GetAwaiter();
                        // When the call is still pending, the machine saves the awaiter, sets
                        // State to 0 and returns. The builder calls MoveNext again when the call
                        // completes.
                        if (!awaiter.IsCompleted)
                        {
                            this.State = 0;
                            this.Awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, FutuPTradeApi.DealQueryStateMachine>(ref awaiter, ref this);
                            return;
                        }
                        // Completed synchronously: any fault is rethrown here, and the loop test
                        // runs again without suspending.
                        awaiter.GetResult();
                    }
                    // The reply is returned even when HasError is set, so callers must check it.
                    // An exception thrown out of the call instead faults the task through the
                    // catch below.
                    result = this.Context.reply;
                }
                catch (Exception exception)
                {
                    this.State = -2;
                    this.Builder.SetException(exception);
                    return;
                }
                this.State = -2;
                this.Builder.SetResult(result);
            }

            /// <summary>
            /// Hands the boxed machine to the builder so that later resumptions run on the same
            /// copy.
            /// </summary>
            [DebuggerHidden]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// The entrust counterpart of the deal context. It uses the same paging fields and handler
        /// caching, with field names taken from FieldNames.Get rather than written as literals.
        /// </summary>
        private sealed class EntrustQueryContext
        {
            public FutuQryEntrustRequest request;
            public string positionStr;
            public Reply<FutuQryEntrustResponse> reply;
            public int count;
            public Action<IT2Packer> PackerHandler;
            public Action<IT2UnPacker> UnPackerHandler;
            public Action<Exception> ExceptionHandler;

            /// <summary>
            /// Packs fifteen columns in the same positional layout as the deal request. The value
            /// for each column must be added in the order the columns are declared.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void WriteEntrustQueryRequest(IT2Packer packer)
            {
                packer.AddField(FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(FieldNames.Get(5540), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(FieldNames.Get(3628), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(1032), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(94), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(142), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(FieldNames.Get(292), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(324), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(346), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(6116), T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(FieldNames.Get(3536), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(612), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(4240), T2PackerFieldType.STR, 16000000, 4);
                packer.AddValue(this.request.OpEntrustWay);
                packer.AddValue<string>(this.request.OpStation);
                packer.AddValue(this.request.BranchNo);
                packer.AddValue<string>(this.request.ClientId);
                packer.AddValue<string>(this.request.FundAccount);
                packer.AddValue<string>(this.request.Password);
                packer.AddValue<string>(this.request.UserToken);
                packer.AddValue(this.request.AssetProp);
                packer.AddValue<string>(this.request.ExchangeType);
                packer.AddValue<string>(this.request.ContractCode);
                // This slot carries OrderSysId, where the deal request sends EntrustNo.
                packer.AddValue<string>(this.request.OrderSysId);
                packer.AddValue<int>(this.request.QueryRequestNum);
                packer.AddValue<string>(this.positionStr);
                packer.AddValue<string>(this.request.AccountCode);
                packer.AddValue<string>(this.request.AssetNo);
            }

            /// <summary>
            /// Parses one entrust page. Each row is appended to the shared reply, positionStr is
            /// replaced with the row's position and count is raised by one. An empty page leaves
            /// count at zero, so paging stops.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ParseEntrustRows(IT2UnPacker unpacker)
            {
                while (!unpacker.IsEOF)
                {
                    FutuQryEntrustResponse i = new FutuQryEntrustResponse();
                    i.HSFlag = true;
                    i.ExchangeType = unpacker.GetStr(FieldNames.Get(292), string.Empty);
                    i.ContractCode = unpacker.GetStr(FieldNames.Get(324), string.Empty);
                    i.EntrustNo = unpacker.GetStr(FieldNames.Get(346), string.Empty);
                    i.HedgeType = unpacker.GetChar(FieldNames.Get(370), '0');
                    i.EntrustBS = unpacker.GetChar(FieldNames.Get(394), '0');
                    i.FuturesDirection = unpacker.GetChar(FieldNames.Get(418), '0');
                    i.EntrustAmount = unpacker.GetInt(FieldNames.Get(456), 0);
                    i.EntrustPrice = unpacker.GetDouble(FieldNames.Get(4306), 0.0);
                    i.EntrustStatus = unpacker.GetChar(FieldNames.Get(518), '0');
                    i.BusinessAmount = unpacker.GetInt(FieldNames.Get(550), 0);
                    i.BusinessBalance = unpacker.GetDouble(FieldNames.Get(1204), 0.0);
                    i.EntrustTime = unpacker.GetStr(FieldNames.Get(584), string.Empty);
                    i.OrderRef = unpacker.GetStr(FieldNames.Get(346), string.Empty);
                    i.CancleInfo = unpacker.GetStr(FieldNames.Get(6418), string.Empty);
                    i.BusinessPrice = unpacker.GetDouble(FieldNames.Get(766), 0.0);
                    i.WithdrawAmount = unpacker.GetInt(FieldNames.Get(2756), 0);
                    i.AccountCode = unpacker.GetStr(FieldNames.Get(612), string.Empty);
                    i.AssetNo = unpacker.GetStr(FieldNames.Get(4240), string.Empty);
                    // As in the deal parser, TimeCondition and VolumeCondition default to 3 when
                    // the column is absent, while other numeric fields default to 0.
                    i.TimeCondition = unpacker.GetInt(FieldNames.Get(640), 3);
                    i.VolumeCondition = unpacker.GetInt(FieldNames.Get(672), 3);
                    i.FexMinVolume = unpacker.GetInt(FieldNames.Get(708), 0);
                    this.positionStr = unpacker.GetStr(FieldNames.Get(3536), string.Empty);
                    this.reply.Result.Add(i);
                    unpacker.Next();
                    int j = this.count;
                    this.count = j + 1;
                }
            }

            /// <summary>
            /// Turns a call failure into an error on the reply. This stops the paging loop without
            /// throwing, and the rows already collected are kept.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void OnEntrustError(Exception ex)
            {
                this.reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Runs the entrust query with the same suspend-and-resume pattern and paging rule as the
        /// deal machine, but calls function 362863 with the entrust handlers.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct EntrustQueryStateMachine : IAsyncStateMachine
        {
            public int State;
            public AsyncTaskMethodBuilder<Reply<FutuQryEntrustResponse>> Builder;
            public FutuQryEntrustRequest request;
            private FutuPTradeApi.EntrustQueryContext Context;
            public FutuPTradeApi Owner;
            private TaskAwaiter Awaiter;
            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.MoveNext()
            {
                int state = this.State;
                FutuPTradeApi owner = this.Owner;
                Reply<FutuQryEntrustResponse> result;
                try
                {
                    TaskAwaiter awaiter;
                    if (state == 0)
                    {
                        awaiter = this.Awaiter;
                        this.Awaiter = default(TaskAwaiter);
                        this.State = -1;
                        awaiter.GetResult();
                    }
                    else
                    {
                        this.Context = new FutuPTradeApi.EntrustQueryContext();
                        this.Context.request = this.request;
                        this.Context.reply = new Reply<FutuQryEntrustResponse>();
                        // At least 1, so the first page is always requested.
                        this.Context.count = Math.Max(1, this.Context.request.QueryRequestNum);
                        this.Context.positionStr = string.Empty;
                    }
                    // With QueryRequestNum 20 and pages of 20 then 0 rows, two calls are made and
                    // 20 results are returned. The second call's empty page leaves count at 0 and
                    // ends the loop.
                    while (!this.Context.reply.HasError && this.Context.count >= Math.Max(1, this.Context.request.QueryRequestNum))
                    {
                        this.Context.count = 0;
                        UfxFunction function = new UfxFunction(owner.Transport, owner.SysNodeId);
                        function.FunctionNo = 362863;
                        function.PackerHandler = (this.Context.PackerHandler ?? (this.Context.PackerHandler = new Action<IT2Packer>(this.Context.WriteEntrustQueryRequest)));
                        function.UnPackerHandler = (this.Context.UnPackerHandler ?? (this.Context.UnPackerHandler = new Action<IT2UnPacker>(this.Context.ParseEntrustRows)));
                        function.ExceptionHandler = (this.Context.ExceptionHandler ?? (this.Context.ExceptionHandler = new Action<Exception>(this.Context.OnEntrustError)));
                        // Each call repacks the request with the position stored by the previous
                        // page's parser.
                        awaiter = function.Call().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            this.State = 0;
                            this.Awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, FutuPTradeApi.EntrustQueryStateMachine>(ref awaiter, ref this);
                            return;
                        }
                        awaiter.GetResult();
                    }
                    // Returned whether or not the reply carries an error. Only exceptions thrown
                    // by the call itself fault the task.
                    result = this.Context.reply;
                }
                catch (Exception exception)
                {
                    this.State = -2;
                    this.Builder.SetException(exception);
                    return;
                }
                this.State = -2;
                this.Builder.SetResult(result);
            }

            [DebuggerHidden]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        private sealed partial class HisEntrustQueryContext
        {
            /// <summary>
            /// Request parameters for the historical entrust query. BeginDate and EndDate are
            /// packed in place of the exchange, contract and entrust-number fields of the live
            /// query.
            /// </summary>
            public FutuQryHisEntrustRequest request;
            public string positionStr;
            public Reply<FutuQryHisEntrustResponse> reply;
            public int count;
            public Action<IT2Packer> PackerHandler;
            public Action<IT2UnPacker> UnPackerHandler;
            public Action<Exception> ExceptionHandler;

            /// <summary>
            /// Packs fourteen columns. The date range occupies the slots after AssetProp, and each
            /// value must follow the same positional order as its declaration.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void WriteHisEntrustQueryRequest(IT2Packer packer)
            {
                packer.AddField(FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(FieldNames.Get(5540), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(FieldNames.Get(3628), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(1032), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(94), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(142), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(FieldNames.Get(6448), T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(FieldNames.Get(6472), T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(FieldNames.Get(6116), T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(FieldNames.Get(3536), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(612), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField(FieldNames.Get(4240), T2PackerFieldType.STR, 16000000, 4);
                packer.AddValue(this.request.OpEntrustWay);
                packer.AddValue<string>(this.request.OpStation);
                packer.AddValue(this.request.BranchNo);
                packer.AddValue<string>(this.request.ClientId);
                packer.AddValue<string>(this.request.FundAccount);
                packer.AddValue<string>(this.request.Password);
                packer.AddValue<string>(this.request.UserToken);
                packer.AddValue(this.request.AssetProp);
                // BeginDate and EndDate are packed as integers, matching their INT column
                // declarations above.
                packer.AddValue<int>(this.request.BeginDate);
                packer.AddValue<int>(this.request.EndDate);
                packer.AddValue<int>(this.request.QueryRequestNum);
                // Empty on the first page, then the last row's position for each page after that.
                packer.AddValue<string>(this.positionStr);
                packer.AddValue<string>(this.request.AccountCode);
                packer.AddValue<string>(this.request.AssetNo);
            }
        }
    }
}
