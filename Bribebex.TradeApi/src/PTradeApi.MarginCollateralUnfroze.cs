/*
 * Three asynchronous request methods each turn a request object into one UfxFunction call, aimed
 * at the owner's SysNodeId, and return a Task of a Reply. Each public method seeds a struct state
 * machine with itself and the request and starts it. On its first step the machine creates a
 * per-call context that holds the request and a new Reply, binds that context's pack, unpack and
 * error methods to the UfxFunction as delegates, and awaits Call(). Each pack method runs
 * HeaderPacker, declares its own list of FieldNameTable keys, runs RequestPacker, then adds the
 * request's values in the same order as the declared keys. The unpack and error methods write into
 * the very Reply the state machine returns, while an exception that escapes the await faults the
 * returned task instead.
 */
using System.Threading.Tasks;
namespace Bribebex.TradeApi
{
    using TORREBEX.Communication;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Bribebex.WPF.Core;

    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Per-call context for MarginCollateralUnfroze. A new instance is made on every call, so
        /// the delegates handed to UfxFunction act only on this request and this reply, and
        /// concurrent calls never share a Reply.
        /// </summary>
        private sealed class UnfreezeCollateralCall
        {
            /// <summary>
            /// Assigned by the state machine before the UfxFunction is built. Only the pack method
            /// reads it.
            /// </summary>
            public MarginCollateralUnfrozeRequest request;
            /// <summary>
            /// Created empty by the state machine and filled by the unpack or error handler. The
            /// same object becomes the task's result.
            /// </summary>
            public Reply<MarginCollateralUnfrozeResponse> reply;

            /// <summary>
            /// Writes the request as one record: the shared header step, eighteen declared fields,
            /// the RequestPacker step, then eighteen values. Every AddField call here passes the
            /// same two trailing arguments. The nth AddValue belongs to the nth field declared
            /// here, so a field added, removed or moved in one list must be matched in the other.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void PackUnfreezeRequest(IT2Packer packer)
            {
                // The shared header step gets only the packer and runs before any of this call's
                // own fields are declared.
                HeaderPacker.Invoke(packer);
                // The first eight declarations, keys 0x1584 through 0xaac, are the same in all
                // three requests and pair with OpEntrustWay through AssetProp.
                packer.AddField(FieldNameTable.FieldNames.Get(0x1584), T2PackerFieldType.Char, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x15A4), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x69A), T2PackerFieldType.Int, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xE2C), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x408), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x5e), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x8e), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xaac), T2PackerFieldType.Char, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xA24C), T2PackerFieldType.String, 0xF42400, 4);
                // The tenth column carries request.SerialNo. The unpack method reads the
                // response's SerialNo back under this same key.
                packer.AddField(FieldNameTable.FieldNames.Get(0x1A16), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x3ea), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x1072), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x6B0), T2PackerFieldType.String, 0xF42400, 4);
                // Keys 0x21EE, 0x2208, 0x20E2 and 0x20F8 pair with ClientGuid, ClientInfo,
                // ClientIP and ClientMAC in all three requests.
                packer.AddField(FieldNameTable.FieldNames.Get(0x21EE), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x2208), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x20E2), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x20F8), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x22E8), T2PackerFieldType.Int, 0xF42400, 4);
                // Unlike HeaderPacker, this step receives the request as well as the packer. It
                // runs after every field is declared and before any value is added.
                PTradeApi.RequestPacker.Invoke(packer, this.request);
                // Values follow in declaration order. OpEntrustWay fills the first field, and
                // PtEntrustSrc fills the eighteenth, which is declared as Int.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.OccurDate);
                packer.AddValue(request.SerialNo);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.PtEntrustSrc);
            }

            /// <summary>
            /// Copies three result fields from the unpacker into reply.Response: SerialNo as an
            /// int, and CurrentAmount and EnableAmount as doubles. It only writes. The values reach
            /// the caller because this Reply is the object the state machine returns.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void UnpackUnfreezeResponse(IT2UnPacker unpacker)
            {
                this.reply.Response.SerialNo = unpacker.GetInt(FieldNameTable.FieldNames.Get(0x1A16));
                this.reply.Response.CurrentAmount = unpacker.GetDouble(FieldNameTable.FieldNames.Get(0x1B74));
                this.reply.Response.EnableAmount = unpacker.GetDouble(FieldNameTable.FieldNames.Get(0x1A70));
            }

            /// <summary>
            /// Keeps only the exception's Message on the reply. The exception type and stack trace
            /// go no further, so anyone reading the Reply sees only the text.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void OnUnfreezeError(Exception ex)
            {
                this.reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// State machine behind MarginCollateralUnfroze. It stays a local struct until the first
        /// incomplete await, when the builder moves it to the heap. LayoutKind.Auto lets the
        /// runtime order its fields.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct MarginCollateralUnfrozeStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Holds -1 before the first step and while running, 0 while suspended on the call's
            /// task, and -2 once a result or exception has been set.
            /// </summary>
            public int State;
            /// <summary>
            /// Owns the Task handed to the caller and completes it through SetResult or
            /// SetException.
            /// </summary>
            public AsyncTaskMethodBuilder<Reply<MarginCollateralUnfrozeResponse>> Builder;
            /// <summary>
            /// Copied into the context on the first step.
            /// </summary>
            public MarginCollateralUnfrozeRequest request;
            /// <summary>
            /// Supplies SysNodeId for the UfxFunction.
            /// </summary>
            public PTradeApi Owner;
            /// <summary>
            /// The Context field has to outlive the suspension, because the reply it owns is only
            /// read after the await resumes.
            /// </summary>
            private PTradeApi.UnfreezeCollateralCall Context;
            /// <summary>
            /// Holds the pending awaiter across the suspension, because locals are lost when
            /// MoveNext returns.
            /// </summary>
            private TaskAwaiter Awaiter;

            /// <summary>
            /// Runs once, or twice when the call is still pending. If Call() has already finished,
            /// the first pass builds the context, skips the suspend block, calls GetResult and sets
            /// the result. Otherwise the first pass returns after scheduling a continuation, and
            /// the second pass enters with State 0, takes the saved awaiter and finishes.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.MoveNext()
            {
                // Read once so that the branch below tests the state as it was on entry.
                int state = this.State;
                PTradeApi owner = this.Owner;
                Reply<MarginCollateralUnfrozeResponse> result;
                try
                {
                    TaskAwaiter awaiter;
                    // Any state other than 0 means first entry. The public method sets -1 before
                    // Start, so this branch builds and sends the request.
                    if (state != 0)
                    {
                        // A fresh context and empty Reply for each call, so nothing carries over
                        // from an earlier call on the same PTradeApi.
                        this.Context = new PTradeApi.UnfreezeCollateralCall();
                        this.Context.request = this.request;
                        this.Context.reply = new Reply<MarginCollateralUnfrozeResponse>();
                        // The three handlers are bound to this call's context, so whatever they
                        // write lands in Context.reply. Apart from the handlers, FunctionNo is the
                        // only UfxFunction setting that differs among the three calls here. Call()
                        // is invoked at once, and only its awaiter is kept.
                        awaiter = new UfxFunction(owner.SysNodeId) { FunctionNo = 0x589a4, PackerHandler = new Action<IT2Packer>(this.Context.PackUnfreezeRequest), UnPackerHandler = new Action<IT2UnPacker>(this.Context.UnpackUnfreezeResponse), ExceptionHandler = new Action<Exception>(this.Context.OnUnfreezeError) }.Call().GetAwaiter();
                        // A task that has already completed skips the suspension and falls through
                        // to GetResult on this same pass.
                        if (!awaiter.IsCompleted)
                        {
                            // State 0 sends the next MoveNext into the resume branch. It has to be
                            // stored before the continuation is registered, because that
                            // continuation may run on another thread as soon as
                            // AwaitUnsafeOnCompleted returns.
                            int awaitingState = 0;
                            this.State = awaitingState;
                            this.State = awaitingState;
                            this.Awaiter = awaiter;
                            // Passes this struct by ref so the builder can box it and resume that
                            // boxed copy when the task completes. Nothing may touch the state
                            // machine after this, hence the immediate return.
                            this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, PTradeApi.MarginCollateralUnfrozeStateMachine>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        // Resume path: take the saved awaiter, then reset the field so the state
                        // machine no longer references the completed task.
                        awaiter = this.Awaiter;
                        this.Awaiter = new TaskAwaiter();
                        // Back to -1 while the rest of this pass runs.
                        int runningState = -1;
                        this.State = runningState;
                        this.State = runningState;
                    }
                    // Rethrows any exception the call's task ended with, and the catch below turns
                    // it into a faulted task. On a normal finish nothing comes back here, because
                    // the outcome already sits in Context.reply.
                    awaiter.GetResult();
                    // The Reply the handlers wrote into. If the error handler has set an error
                    // text on it, it is still returned as a normal result.
                    result = this.Context.reply;
                }
                catch (Exception exception)
                {
                    // -2 marks completion. SetException then faults the caller's task with the
                    // exception as thrown.
                    this.State = -2;
                    this.Builder.SetException(exception);
                    return;
                }
                // Success path: mark the machine finished, then complete the task with the Reply.
                this.State = -2;
                this.Builder.SetResult(result);
            }

            /// <summary>
            /// Forwards to the builder, which uses it to keep track of the boxed copy so later
            /// steps act on the same instance.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining), DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Per-call context for MarginCompactApply. It follows the same pattern as
        /// UnfreezeCollateralCall, with a different column set and a single response field.
        /// </summary>
        private sealed class CompactApplyCall
        {
            public MarginCompactApplyRequest request;
            public Reply<MarginCompactApplyResponse> reply;

            /// <summary>
            /// Declares twenty fields and adds twenty values in matching order. The three
            /// consecutive Int columns, the eleventh to thirteenth, take OpenDate, ContStopDate and
            /// ContractApplyDays. The tenth, key 0x3ea, carries ExchangeType, as it does in the
            /// other two requests.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void PackCompactApplyRequest(IT2Packer packer)
            {
                HeaderPacker.Invoke(packer);
                packer.AddField(FieldNameTable.FieldNames.Get(0x1584), T2PackerFieldType.Char, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x15A4), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x69A), T2PackerFieldType.Int, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xE2C), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x408), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x5e), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x8e), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xaac), T2PackerFieldType.Char, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x7F4E), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x3ea), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x33C8), T2PackerFieldType.Int, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xA264), T2PackerFieldType.Int, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xA284), T2PackerFieldType.Int, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x21EE), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x2208), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x20E2), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x20F8), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x22E8), T2PackerFieldType.Int, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x2744), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x9636), T2PackerFieldType.Char, 0xF42400, 4);
                // Same placement as in the other requests: after every declaration and before the
                // first value.
                PTradeApi.RequestPacker.Invoke(packer, this.request);
                // PtEntrustSrc fills the eighteenth, Int column, and CompactType fills the last,
                // Char column.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.CompactIdStr);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.OpenDate);
                packer.AddValue(request.ContStopDate);
                packer.AddValue(request.ContractApplyDays);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.CompactIdStr);
                packer.AddValue(request.CompactType);
            }

            /// <summary>
            /// Reads a single double, FrozenTotalInterest. It is the only read here given a second
            /// argument, 0.0.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void UnpackCompactApplyResponse(IT2UnPacker unpacker)
            {
                this.reply.Response.FrozenTotalInterest = unpacker.GetDouble(FieldNameTable.FieldNames.Get(0xA29A), 0.0);
            }

            /// <summary>
            /// Same handling as the other error handlers: only the message text reaches the reply.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void OnCompactApplyError(Exception ex)
            {
                this.reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Same state sequence as MarginCollateralUnfrozeStateMachine: -1, then 0 while suspended
        /// if the call is still pending, then -2.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CompactApplyStateMachine : IAsyncStateMachine
        {
            public int State;
            public AsyncTaskMethodBuilder<Reply<MarginCompactApplyResponse>> Builder;
            public MarginCompactApplyRequest request;
            public PTradeApi Owner;
            private PTradeApi.CompactApplyCall Context;
            private TaskAwaiter Awaiter;

            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.MoveNext()
            {
                int state = this.State;
                PTradeApi owner = this.Owner;
                Reply<MarginCompactApplyResponse> result;
                try
                {
                    TaskAwaiter awaiter;
                    // First entry: the public method has set -1.
                    if (state != 0)
                    {
                        this.Context = new PTradeApi.CompactApplyCall();
                        this.Context.request = this.request;
                        this.Context.reply = new Reply<MarginCompactApplyResponse>();
                        // Binds the CompactApplyCall handlers of this call's own context, so the
                        // returned Reply is the one they fill.
                        awaiter = new UfxFunction(owner.SysNodeId) { FunctionNo = 0x58964, PackerHandler = new Action<IT2Packer>(this.Context.PackCompactApplyRequest), UnPackerHandler = new Action<IT2UnPacker>(this.Context.UnpackCompactApplyResponse), ExceptionHandler = new Action<Exception>(this.Context.OnCompactApplyError) }.Call().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            // Set before registering the continuation, which may run at once on
                            // another thread.
                            int awaitingState = 0;
                            this.State = awaitingState;
                            this.State = awaitingState;
                            this.Awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, PTradeApi.CompactApplyStateMachine>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        // Resume: restore the awaiter and clear the field.
                        awaiter = this.Awaiter;
                        this.Awaiter = new TaskAwaiter();
                        int runningState = -1;
                        this.State = runningState;
                        this.State = runningState;
                    }
                    // A failure of the call's task surfaces here and is routed to SetException
                    // below.
                    awaiter.GetResult();
                    // May carry an error text from OnCompactApplyError and is still returned as a
                    // result.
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

            [MethodImpl(MethodImplOptions.NoInlining), DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Per-call context for QueryCrdtAssureEnable, built in the same way as the other two
        /// contexts.
        /// </summary>
        private sealed class CrdtAssureEnableCall
        {
            public CrdtAssureEnableRequest request;
            public Reply<CrdtAssureEnableResponse> reply;

            /// <summary>
            /// Declares twenty-two fields and adds twenty-two values in matching order. Unlike the
            /// other two requests, it has no 0x22E8 column. The twelfth, Char column 0x18a, takes
            /// EntrustBs. The last six declarations pair with EntrustProp, EntrustType,
            /// FundAccountCrdt, StockAccountCrdt, SeatNo and SeatNoCrdt.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void PackCrdtAssureEnableRequest(IT2Packer packer)
            {
                HeaderPacker.Invoke(packer);
                packer.AddField(FieldNameTable.FieldNames.Get(0x1584), T2PackerFieldType.Char, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x15A4), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x69A), T2PackerFieldType.Int, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xE2C), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x408), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x5e), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x8e), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0xaac), T2PackerFieldType.Char, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x3ea), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x1072), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x6B0), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x18a), T2PackerFieldType.Char, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x21EE), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x2208), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x20E2), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x20F8), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x530), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x498), T2PackerFieldType.Char, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x1164), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x88D8), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x2222), T2PackerFieldType.String, 0xF42400, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(0x8944), T2PackerFieldType.String, 0xF42400, 4);
                // Runs after the declarations and before the values, as in the other requests.
                PTradeApi.RequestPacker.Invoke(packer, this.request);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.EntrustBs);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                // From here on, each value fills one of the last six declared columns in order, so
                // inserting a value earlier in the list would shift all of them.
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.EntrustType);
                packer.AddValue(request.FundAccountCrdt);
                packer.AddValue(request.StockAccountCrdt);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.SeatNoCrdt);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void UnpackCrdtAssureEnableResponse(IT2UnPacker unpacker)
            {
                // EnableAmount is the only field copied back for this query.
                this.reply.Response.EnableAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(0x1A70));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void OnCrdtAssureEnableError(Exception ex)
            {
                this.reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// State machine behind QueryCrdtAssureEnable, with the same states and flow as the other
        /// two.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CrdtAssureEnableStateMachine : IAsyncStateMachine
        {
            public int State;
            public AsyncTaskMethodBuilder<Reply<CrdtAssureEnableResponse>> Builder;
            public CrdtAssureEnableRequest request;
            public PTradeApi Owner;
            private PTradeApi.CrdtAssureEnableCall Context;
            private TaskAwaiter Awaiter;

            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.MoveNext()
            {
                int state = this.State;
                PTradeApi owner = this.Owner;
                Reply<CrdtAssureEnableResponse> result;
                try
                {
                    TaskAwaiter awaiter;
                    // First entry: the public method has set -1.
                    if (state != 0)
                    {
                        this.Context = new PTradeApi.CrdtAssureEnableCall();
                        this.Context.request = this.request;
                        this.Context.reply = new Reply<CrdtAssureEnableResponse>();
                        // Binds this call's CrdtAssureEnableCall handlers, so the Reply returned
                        // below is the one they fill.
                        awaiter = new UfxFunction(owner.SysNodeId) { FunctionNo = 0x589a8, PackerHandler = new Action<IT2Packer>(this.Context.PackCrdtAssureEnableRequest), UnPackerHandler = new Action<IT2UnPacker>(this.Context.UnpackCrdtAssureEnableResponse), ExceptionHandler = new Action<Exception>(this.Context.OnCrdtAssureEnableError) }.Call().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            // Stored before scheduling so that the resumed MoveNext takes the else
                            // branch.
                            int awaitingState = 0;
                            this.State = awaitingState;
                            this.State = awaitingState;
                            this.Awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, PTradeApi.CrdtAssureEnableStateMachine>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        // Resume: restore the awaiter and clear the field.
                        awaiter = this.Awaiter;
                        this.Awaiter = new TaskAwaiter();
                        int runningState = -1;
                        this.State = runningState;
                        this.State = runningState;
                    }
                    // A failure of the call's task is rethrown here and becomes a faulted task in
                    // the catch.
                    awaiter.GetResult();
                    // Returned as a normal result even if the error handler has set a message on
                    // it.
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
            /// Forwards the boxed instance to the builder.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining), DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Starts the state machine named in the attribute, as the scheme calls in the first-party
        /// piece do: state -1 before Start, and the task is read from the builder afterwards.
        /// </summary>
        [AsyncStateMachine(typeof(PTradeApi.MarginCollateralUnfrozeStateMachine))]
        public Task<Reply<MarginCollateralUnfrozeResponse>> MarginCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            // Start runs the first MoveNext synchronously on the calling thread, so
            // UfxFunction.Call has been invoked before this method returns.
            PTradeApi.MarginCollateralUnfrozeStateMachine stateMachine = default(PTradeApi.MarginCollateralUnfrozeStateMachine);
            stateMachine.Owner = this;
            stateMachine.request = request;
            stateMachine.Builder = AsyncTaskMethodBuilder<Reply<MarginCollateralUnfrozeResponse>>.Create();
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Asynchronous entry for the compact-apply request. It starts the state machine in the
        /// same way as MarginCollateralUnfroze.
        /// </summary>
        [AsyncStateMachine(typeof(PTradeApi.CompactApplyStateMachine))]
        public Task<Reply<MarginCompactApplyResponse>> MarginCompactApply(MarginCompactApplyRequest request)
        {
            PTradeApi.CompactApplyStateMachine stateMachine = default(PTradeApi.CompactApplyStateMachine);
            stateMachine.Owner = this;
            stateMachine.request = request;
            stateMachine.Builder = AsyncTaskMethodBuilder<Reply<MarginCompactApplyResponse>>.Create();
            // -1 sends the first MoveNext into the request-building branch.
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            // The task completes with the Reply, or faults if an exception escapes the awaited
            // call.
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Asynchronous entry for the CrdtAssureEnable query. It starts its state machine in the
        /// same way as the two methods above.
        /// </summary>
        [AsyncStateMachine(typeof(PTradeApi.CrdtAssureEnableStateMachine))]
        public Task<Reply<CrdtAssureEnableResponse>> QueryCrdtAssureEnable(CrdtAssureEnableRequest request)
        {
            PTradeApi.CrdtAssureEnableStateMachine stateMachine = default(PTradeApi.CrdtAssureEnableStateMachine);
            stateMachine.Owner = this;
            // The request is passed on without a null check, so a null request first fails in the
            // pack handler's property reads.
            stateMachine.request = request;
            stateMachine.Builder = AsyncTaskMethodBuilder<Reply<CrdtAssureEnableResponse>>.Create();
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            // The task completes with the Reply once the call's task finishes, or faults if that
            // task fails.
            return stateMachine.Builder.Task;
        }

    }
}
