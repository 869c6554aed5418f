/*
 * Two public queries each gather every page of a back-end result into one Reply. Each starts a
 * struct state machine through AsyncTaskMethodBuilder and returns the builder's task. On first
 * entry the machine creates a context holding the request, the Reply and a row count for the
 * latest page. Each loop pass runs a UfxFunction call whose handlers, bound to that context, write
 * the user token and page size, append and count the returned rows, or store an error message on
 * the Reply. The loop then reads that count and the error flag to decide on another call, and an
 * exception escaping a call faults the task.
 */
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class SwapApi : ISwapApi, ITradeApi
    {
        /// <summary>
        /// The ultra contract id query: runs the paged query state machine below.
        /// </summary>
        public Task<Reply<SwapUltraContractIdQryResponse>> QuerySwapUltraContractId(SwapUltraContractIdQryRequest request)
        {
            // State -1 sends the first MoveNext into the setup branch, and Builder.Start runs that
            // step on the caller's thread, so the method returns only once the first call is
            // pending or the whole query is done.
            var machine = new QuerySwapUltraContractIdStateMachine
            {
                Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<Reply<SwapUltraContractIdQryResponse>>.Create(),
                request = request,
                Owner = this,
                State = -1
            };
            machine.Builder.Start(ref machine);
            // The task ends with the filled Reply; an error handed to HandleError comes back
            // inside that Reply through SetError rather than as a faulted task.
            return machine.Builder.Task;
        }
        /// <summary>
        /// The unsplit query: runs the paged query state machine below.
        /// </summary>
        public Task<Reply<SwapUnSplitQryResponse>> QuerySwapUnSplit(SwapUnSplitQryRequest request)
        {
            // Same start sequence as QuerySwapUltraContractId, with the unsplit machine and
            // request types.
            var machine = new QuerySwapUnSplitStateMachine
            {
                Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<Reply<SwapUnSplitQryResponse>>.Create(),
                request = request,
                Owner = this,
                State = -1
            };
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }
        /// <summary>
        /// Heap object shared by the state machine and the three handler delegates bound to its
        /// methods, so the rows and counts written during a call are what MoveNext reads afterward.
        /// </summary>
        private sealed class UltraContractIdQueryContext
        {
            public SwapUltraContractIdQryRequest request;
            public Reply<SwapUltraContractIdQryResponse> reply;
            /// <summary>
            /// Rows read from the latest page only; MoveNext resets it to 0 before each call and
            /// compares it with Math.Max(1, QueryRequestNum) afterward.
            /// </summary>
            public int count;
            /// <summary>
            /// Cached delegates, created on the first page by the ?? assignments in MoveNext and
            /// reused for later pages.
            /// </summary>
            public System.Action<TORREBEX.Communication.IT2Packer> PackHandler;
            public System.Action<TORREBEX.Communication.IT2UnPacker> UnpackHandler;
            public System.Action<System.Exception> ErrorHandler;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void PackRequest(TORREBEX.Communication.IT2Packer packer)
            {
                // Both fields are declared before any value is added, and the AddValue calls below
                // must keep the same order: token first, then page size.
                packer.AddField(FieldNameTable.FieldNames.GetName(142), TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.GetName(6116), TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.QueryRequestNum);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void ReadResponses(TORREBEX.Communication.IT2UnPacker unpacker)
            {
                // Reads rows until the unpacker reports IsEOF, calling Next after each. Rows are
                // appended, so Result keeps earlier pages while count restarts for each page.
                while (!unpacker.IsEOF)
                {
                    var item = new SwapUltraContractIdQryResponse()
                    {
                        ContractId = unpacker.GetStr(FieldNameTable.FieldNames.GetName(3160), ""),
                        UltraContractId = unpacker.GetStr(FieldNameTable.FieldNames.GetName(56000), "")
                    };
                    reply.Result.Add(item);
                    unpacker.Next();
                    count = count + 1;
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void HandleError(System.Exception ex)
            {
                // Only the message is kept. Once set, the error ends the paging loop at its next
                // HasError check, and the rows already added stay in Result.
                reply.SetError(ex.Message);
            }
        }
        /// <summary>
        /// Resumable body of QuerySwapUltraContractId. State is -1 before start and while running,
        /// 0 while suspended on a call whose awaiter is stored in awaiter, and -2 once the task has
        /// its result or exception.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct QuerySwapUltraContractIdStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<Reply<SwapUltraContractIdQryResponse>> Builder;
            public SwapUltraContractIdQryRequest request;
            /// <summary>
            /// Set once on first entry and kept across suspensions, so every resumed MoveNext
            /// continues the same query.
            /// </summary>
            private SwapApi.UltraContractIdQueryContext queryContext;
            public SwapApi Owner;
            private System.Runtime.CompilerServices.TaskAwaiter awaiter;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int state = State;
                SwapApi owner = Owner;
                Reply<SwapUltraContractIdQryResponse> result;
                try
                {
                    System.Runtime.CompilerServices.TaskAwaiter taskAwaiter;
                    // State 0 means MoveNext was resumed after a pending call: take and clear the
                    // stored awaiter, mark the machine running again, and call GetResult so a
                    // failed call throws into the catch before the loop test runs.
                    if (state == 0)
                    {
                        taskAwaiter = awaiter;
                        awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                        state = (State = -1);
                        taskAwaiter.GetResult();
                    }
                    else
                    {
                        // First entry. Seeding count with Math.Max(1, QueryRequestNum) makes the
                        // loop test true, so at least one call is always made; with
                        // QueryRequestNum 0, count is 1 and 1 >= 1 holds.
                        queryContext = new SwapApi.UltraContractIdQueryContext();
                        queryContext.request = request;
                        queryContext.reply = new Reply<SwapUltraContractIdQryResponse>();
                        queryContext.count = Math.Max(1, queryContext.request.QueryRequestNum);
                    }
                    // Another page is requested only while no error was recorded and the last page
                    // came back full. For example, with QueryRequestNum 50, pages of 50, 50 and 12
                    // rows take three calls and return 112 items. If QueryRequestNum is 0 or
                    // negative, paging goes on while pages return rows, so an empty page ends it.
                    while (!queryContext.reply.HasError && queryContext.count >= Math.Max(1, queryContext.request.QueryRequestNum))
                    {
                        // Cleared before each call so ReadResponses counts only this page's rows.
                        queryContext.count = 0;
                        taskAwaiter = new UfxFunction(owner.dataHandler)
                        {
                            FunctionNo = PTradeFunctionKey.FUNC_SWAP_ULTRA_CONTRACT_ID,
                            PackerHandler = (queryContext.PackHandler ?? (queryContext.PackHandler = queryContext.PackRequest)),
                            UnPackerHandler = (queryContext.UnpackHandler ?? (queryContext.UnpackHandler = queryContext.ReadResponses)),
                            ExceptionHandler = (queryContext.ErrorHandler ?? (queryContext.ErrorHandler = queryContext.HandleError))
                        }.Call().GetAwaiter();
                        // Call still running: record state 0 and the awaiter, have the builder
                        // resume this machine when the task completes, and return; the next
                        // MoveNext enters through the state 0 branch.
                        if (!taskAwaiter.IsCompleted)
                        {
                            state = (State = 0);
                            awaiter = taskAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                            return;
                        }
                        // Call finished synchronously: GetResult rethrows any failure, then the
                        // loop test runs again without suspending.
                        taskAwaiter.GetResult();
                    }
                    // Returns the same Reply the handlers filled, including any error stored by
                    // HandleError.
                    result = queryContext.reply;
                }
                catch (System.Exception exception)
                {
                    // Marks the machine finished; SetException faults the task the caller holds.
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                // Normal completion: state -2, and the Reply becomes the task's result.
                State = -2;
                Builder.SetResult(result);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHidden]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                // Hands the builder the boxed machine reference, as IAsyncStateMachine requires.
                Builder.SetStateMachine(stateMachine);
            }
        }
        /// <summary>
        /// Same role as UltraContractIdQueryContext, with identical request packing (token then
        /// page size) but a wider row layout in ReadResponses.
        /// </summary>
        private sealed class UnSplitQueryContext
        {
            public SwapUnSplitQryRequest request;
            public Reply<SwapUnSplitQryResponse> reply;
            public int count;
            public System.Action<TORREBEX.Communication.IT2Packer> PackHandler;
            public System.Action<TORREBEX.Communication.IT2UnPacker> UnpackHandler;
            public System.Action<System.Exception> ErrorHandler;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void PackRequest(TORREBEX.Communication.IT2Packer packer)
            {
                packer.AddField(FieldNameTable.FieldNames.GetName(142), TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.GetName(6116), TORREBEX.Communication.T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.QueryRequestNum);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void ReadResponses(TORREBEX.Communication.IT2UnPacker unpacker)
            {
                while (!unpacker.IsEOF)
                {
                    // Each row mixes string, double and int reads: InitDate, the split counts and
                    // TotalBusinessAmount are read as int, and the price and balance as double, so
                    // changing a response property's type means changing its Get call too.
                    var item = new SwapUnSplitQryResponse()
                    {
                        FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.GetName(1032), ""),
                        ParentContractId = unpacker.GetStr(FieldNameTable.FieldNames.GetName(55746), ""),
                        ParentClientName = unpacker.GetStr(FieldNameTable.FieldNames.GetName(58604), ""),
                        ParentProductName = unpacker.GetStr(FieldNameTable.FieldNames.GetName(58644), ""),
                        UltraContractId = unpacker.GetStr(FieldNameTable.FieldNames.GetName(56000), ""),
                        SplitId = unpacker.GetStr(FieldNameTable.FieldNames.GetName(56198), ""),
                        ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.GetName(1002), ""),
                        SecurityCode = unpacker.GetStr(FieldNameTable.FieldNames.GetName(3440), ""),
                        SecurityName = unpacker.GetStr(FieldNameTable.FieldNames.GetName(3674), ""),
                        MoneyType = unpacker.GetStr(FieldNameTable.FieldNames.GetName(3650), ""),
                        OrderSide = unpacker.GetStr(FieldNameTable.FieldNames.GetName(3272), ""),
                        BusinessPrice = unpacker.GetDouble(FieldNameTable.FieldNames.GetName(1516), default(double)),
                        TotalBusinessAmount = unpacker.GetInt(FieldNameTable.FieldNames.GetName(58686), default(int)),
                        BusinessBalance = unpacker.GetDouble(FieldNameTable.FieldNames.GetName(1204), default(double)),
                        InitDate = unpacker.GetInt(FieldNameTable.FieldNames.GetName(1356), default(int)),
                        SplitedCount = unpacker.GetInt(FieldNameTable.FieldNames.GetName(58732), default(int)),
                        SplitCount = unpacker.GetInt(FieldNameTable.FieldNames.GetName(58762), default(int)),
                        SplitStatus = unpacker.GetStr(FieldNameTable.FieldNames.GetName(58788), "")
                    };
                    reply.Result.Add(item);
                    unpacker.Next();
                    // count covers this page only, while Result accumulates all pages; with
                    // QueryRequestNum 20, pages of 20 then 0 rows take two calls and return 20
                    // items.
                    count = count + 1;
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void HandleError(System.Exception ex)
            {
                // Stores the message on the shared Reply; the loop sees HasError before deciding
                // on another page.
                reply.SetError(ex.Message);
            }
        }
        /// <summary>
        /// Resumable body of QuerySwapUnSplit with the same states: -1 running, 0 suspended on a
        /// call, -2 finished.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct QuerySwapUnSplitStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<Reply<SwapUnSplitQryResponse>> Builder;
            public SwapUnSplitQryRequest request;
            private SwapApi.UnSplitQueryContext queryContext;
            public SwapApi Owner;
            private System.Runtime.CompilerServices.TaskAwaiter awaiter;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int state = State;
                SwapApi owner = Owner;
                Reply<SwapUnSplitQryResponse> result;
                try
                {
                    System.Runtime.CompilerServices.TaskAwaiter taskAwaiter;
                    // Resuming after a pending call: clear the saved awaiter and let GetResult
                    // rethrow a failed call into the catch.
                    if (state == 0)
                    {
                        taskAwaiter = awaiter;
                        awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                        state = (State = -1);
                        taskAwaiter.GetResult();
                    }
                    else
                    {
                        // First entry: the seeded count guarantees the first call, whatever
                        // QueryRequestNum holds.
                        queryContext = new SwapApi.UnSplitQueryContext();
                        queryContext.request = request;
                        queryContext.reply = new Reply<SwapUnSplitQryResponse>();
                        queryContext.count = Math.Max(1, queryContext.request.QueryRequestNum);
                    }
                    // Paging stops on a recorded error or on the first page shorter than
                    // QueryRequestNum. With a page size of zero or less, an empty page is the short
                    // page.
                    while (!queryContext.reply.HasError && queryContext.count >= Math.Max(1, queryContext.request.QueryRequestNum))
                    {
                        // Each page starts from zero, so only rows from this call count toward the
                        // full-page test.
                        queryContext.count = 0;
                        taskAwaiter = new UfxFunction(owner.dataHandler)
                        {
                            FunctionNo = PTradeFunctionKey.FUNC_SWAP_UNSPLIT_QRY,
                            PackerHandler = (queryContext.PackHandler ?? (queryContext.PackHandler = queryContext.PackRequest)),
                            UnPackerHandler = (queryContext.UnpackHandler ?? (queryContext.UnpackHandler = queryContext.ReadResponses)),
                            ExceptionHandler = (queryContext.ErrorHandler ?? (queryContext.ErrorHandler = queryContext.HandleError))
                        }.Call().GetAwaiter();
                        // Suspend until the call completes; resumption comes back through the
                        // state 0 branch.
                        if (!taskAwaiter.IsCompleted)
                        {
                            state = (State = 0);
                            awaiter = taskAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                            return;
                        }
                        // Synchronous completion continues straight to the next loop test.
                        taskAwaiter.GetResult();
                    }
                    result = queryContext.reply;
                }
                catch (System.Exception exception)
                {
                    // Faults the caller's task; the Reply gathered so far is not returned.
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Diagnostics.DebuggerHidden]
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
