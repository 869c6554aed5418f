/*
 * Sends three margin operations (a withdrawal, a cash return and a securities return) to the trade
 * gateway through UfxFunction calls and returns each reply as a task. Each operation pairs a
 * context class with an IAsyncStateMachine struct. On its first MoveNext the struct builds the
 * context and binds the context's pack, unpack and exception methods into a UfxFunction with a
 * fixed function number. It then awaits Call and completes the builder's task with the context's
 * Reply, which is the object those callbacks filled with a response or an error. The struct's
 * State is -1 for a fresh start or while running, 0 while awaiting Call and -2 once finished;
 * MarginCashReturn and MarginSecuReturn start their machines at -1.
 */
using System.Threading.Tasks;
namespace Bribebex.TradeApi
{
    using TORREBEX.Communication;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        private sealed partial class MarginWithdrawContext
        {
            /// <summary>
            /// Shared with the state machine, which replaces its EntrustNo before the call is made,
            /// so the packer and the reply fallback both see the same normalised number.
            /// </summary>
            public MarginWithdrawRequest request;
            /// <summary>
            /// Created before the call and returned as the task's result, whether the callbacks
            /// filled a response or recorded an error.
            /// </summary>
            public Reply<WithdrawResponse> reply;
            public PTradeApi Api;
            /// <summary>
            /// Resolved by GetStockAccount from the request's exchange type before the call, and
            /// packed together with the request.
            /// </summary>
            public string stockAccount;

            /// <summary>
            /// Packing is delegated to a MarginWithdrawPayload built from this context's request
            /// and stock account, so both must be set before UfxFunction invokes this handler.
            /// </summary>
            internal void PackMarginWithdrawRequest(IT2Packer packer) => new MarginWithdrawPayload { request = request, stockAccount = stockAccount }.PackMarginWithdraw(packer);

            /// <summary>
            /// Runs as the unpack handler. CheckRiskReply is given the same function number the
            /// call used; when it fails, its message becomes the reply error and no response field
            /// is touched.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ReadWithdrawReply(IT2UnPacker unpacker)
            {
                string message;
                if (!UfxCallback.CheckRiskReply(unpacker, 362301, out message))
                {
                    this.reply.SetError(message);
                }
                else
                {
                    WithdrawResponse response = this.reply.Response;
                    // The number read from the reply wins; only a null or empty result falls back
                    // to the request's number below.
                    response.EntrustNo = this.Api.ExtractEntrustNo(unpacker);
                    if (string.IsNullOrEmpty(response.EntrustNo))
                    {
                        // This is the value already passed through GetFirstSegment before the
                        // call. It is the normalised form, not what the caller supplied.
                        response.EntrustNo = this.request.EntrustNo;
                    }
                }
            }
            /// <summary>
            /// Exception handler for the call: only the exception's message is kept on the reply,
            /// not the exception object.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void HandleWithdrawError(Exception ex)
            {
                this.reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Drives one withdraw call. Builder, request and Api must be set and State left at -1
        /// before the builder starts it. The context is a class, so what the callbacks write
        /// survives the builder copying this struct across the await.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct MarginWithdrawStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// -1 before the first step or while running, 0 while awaiting the call, -2 once the
            /// task has been completed.
            /// </summary>
            public int State;
            public AsyncTaskMethodBuilder<Reply<WithdrawResponse>> Builder;
            public MarginWithdrawRequest request;
            public PTradeApi Api;
            /// <summary>
            /// Set on the first step and read again after resuming, so it has to live in a field
            /// rather than a local.
            /// </summary>
            private MarginWithdrawContext context;
            /// <summary>
            /// Holds the awaiter only between suspending and resuming; it is cleared as soon as the
            /// machine resumes.
            /// </summary>
            private TaskAwaiter awaiter;

            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.MoveNext()
            {
                int state = this.State;
                PTradeApi api = this.Api;
                Reply<WithdrawResponse> result;
                try
                {
                    TaskAwaiter awaiter;
                    // Any state other than 0 means first entry: build the context and start the
                    // call. State 0 means the call was pending and this step is the resumption.
                    if (state != 0)
                    {
                        this.context = new MarginWithdrawContext();
                        this.context.request = this.request;
                        this.context.Api = api;
                        // The stock account is looked up from the exchange type, and the entrust
                        // number is normalised next; the packer reads both when the call runs.
                        this.context.stockAccount = api.GetStockAccount(this.context.request.ExchangeType);
                        this.context.request.EntrustNo = api.GetFirstSegment(this.context.request.EntrustNo);
                        this.context.reply = new Reply<WithdrawResponse>();
                        // All three handlers are bound to this one context, so packing, unpacking
                        // and error handling all act on the same reply that is returned below.
                        awaiter = new UfxFunction(api.SysNodeId)
                        {
                            FunctionNo = 362301,
                            PackerHandler = new Action<IT2Packer>(this.context.PackMarginWithdrawRequest),
                            UnPackerHandler = new Action<IT2UnPacker>(this.context.ReadWithdrawReply),
                            ExceptionHandler = new Action<Exception>(this.context.HandleWithdrawError)
                        }.Call().GetAwaiter();
                        // If Call finished synchronously the machine falls through to GetResult
                        // without suspending; otherwise it stores state 0 and the awaiter and
                        // returns, and the builder calls MoveNext again when the task completes.
                        if (!awaiter.IsCompleted)
                        {
                            int pending = 0;
                            state = pending;
                            this.State = pending;
                            this.awaiter = awaiter;
                            // The struct is passed by reference so the builder resumes this
                            // machine with its context field intact.
                            this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, MarginWithdrawStateMachine>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        // Resuming: take the stored awaiter and reset the field so the finished
                        // task is not kept by the machine.
                        awaiter = this.awaiter;
                        this.awaiter = default(TaskAwaiter);
                        int running = -1;
                        state = running;
                        this.State = running;
                    }
                    // GetResult rethrows any fault of the call's task; the catch then faults the
                    // returned task instead of returning the reply.
                    awaiter.GetResult();
                    // The result is the context's reply as the callbacks left it, holding either a
                    // response or an error message.
                    result = this.context.reply;
                }
                catch (Exception ex)
                {
                    // -2 marks the machine finished before the task is faulted.
                    this.State = -2;
                    this.Builder.SetException(ex);
                    return;
                }
                this.State = -2;
                this.Builder.SetResult(result);
            }

            /// <summary>
            /// Hands the builder the boxed machine it should resume after an await.
            /// </summary>
            [DebuggerHidden]
            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Holds one cash-return request and its reply for a 362828 call. Unlike the other two
        /// contexts it keeps no PTradeApi or stock account, because neither of its handlers uses
        /// them.
        /// </summary>
        private sealed class CashReturnContext
        {
            public MarginCashReturnRequest request;
            public Reply<EntrustResponse> reply;

            /// <summary>
            /// Declares every field first and adds values afterwards in the same order, so a field
            /// added, removed or moved above needs the matching change below. HeaderPacker runs
            /// before the first field and RequestPacker between the two lists.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void WriteCashReturnRequest(IT2Packer packer)
            {
                PTradeApi.HeaderPacker.Invoke(packer);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("money_type", T2PackerFieldType.String, 16000000, 4);
                // This table-named field is the ninth declared, so by position it takes the ninth
                // value below, PayType.
                packer.AddField(FieldNameTable.FieldNames.Get(34950), T2PackerFieldType.String, 16000000, 4);
                packer.AddField("occur_balance", T2PackerFieldType.Double, 16000000, 4);
                packer.AddField("compact_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                // These four table-named fields pair by position with ClientGuid, ClientInfo,
                // ClientIP and ClientMAC among the values.
                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                packer.AddField("cash_group_prop", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("compact_id_str", T2PackerFieldType.String, 16000000, 4);
                // compact_date and pt_entrust_src are declared Int, while compact_id_str and the
                // fields around them are String; each value below has to fit the type of the field
                // in its slot.
                packer.AddField("compact_date", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                PTradeApi.RequestPacker.Invoke(packer, this.request);
                packer.AddValue(this.request.OpEntrustWay);
                packer.AddValue(this.request.OpStation);
                packer.AddValue(this.request.BranchNo);
                packer.AddValue(this.request.ClientId);
                packer.AddValue(this.request.FundAccount);
                packer.AddValue(this.request.Password);
                packer.AddValue(this.request.UserToken);
                packer.AddValue(this.request.MoneyType);
                packer.AddValue(this.request.PayType);
                packer.AddValue(this.request.OccurBalance);
                packer.AddValue(this.request.CompactId);
                packer.AddValue(this.request.EntrustProp);
                packer.AddValue(this.request.ClientGuid);
                packer.AddValue(this.request.ClientInfo);
                packer.AddValue(this.request.ClientIP);
                packer.AddValue(this.request.ClientMAC);
                packer.AddValue(this.request.CashGroupProp);
                packer.AddValue(this.request.AssetProp);
                packer.AddValue(this.request.CompactIdStr);
                packer.AddValue(this.request.CompactDate);
                packer.AddValue(this.request.PtEntrustSrc);
                packer.AddValue(this.request.AccountCode);
                packer.AddValue(this.request.AssetNo);
            }

            /// <summary>
            /// Only inspects the reply when no error was recorded: the entrust number comes from
            /// the gateway reply, as a share return's does.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ReadCashReturnReply(IT2UnPacker unpacker)
            {
                // Unlike the securities return, the number comes from UfxCallback.GetEntrustNo and
                // is not passed through FormatMessage, and no other response field is filled from
                // the request.
                if (!this.reply.HasError)
                {
                    EntrustResponse response = this.reply.Response;
                    response.EntrustNo = UfxCallback.GetEntrustNo(unpacker);
                }
            }

            /// <summary>
            /// Stores the exception's message as the reply error, in the same way as the other two
            /// contexts.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void HandleCashReturnError(Exception ex)
            {
                this.reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Has the same states and flow as the withdraw machine, but calls function 362828 and does
        /// no stock-account lookup or entrust-number normalisation before the call.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CashReturnStateMachine : IAsyncStateMachine
        {
            public int State;
            public AsyncTaskMethodBuilder<Reply<EntrustResponse>> Builder;
            public MarginCashReturnRequest request;
            public PTradeApi Api;
            /// <summary>
            /// A class instance, so the reply written by its callbacks is still reachable after the
            /// struct is copied by the builder.
            /// </summary>
            private CashReturnContext context;
            private TaskAwaiter awaiter;

            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.MoveNext()
            {
                int state = this.State;
                PTradeApi api = this.Api;
                Reply<EntrustResponse> result;
                try
                {
                    TaskAwaiter awaiter;
                    // First entry builds the context; request and reply must be set before Call,
                    // because the packer reads request and the unpack and exception handlers write
                    // reply.
                    if (state != 0)
                    {
                        this.context = new CashReturnContext();
                        this.context.request = this.request;
                        this.context.reply = new Reply<EntrustResponse>();
                        awaiter = new UfxFunction(api.SysNodeId)
                        {
                            FunctionNo = 362828,
                            PackerHandler = new Action<IT2Packer>(this.context.WriteCashReturnRequest),
                            UnPackerHandler = new Action<IT2UnPacker>(this.context.ReadCashReturnReply),
                            ExceptionHandler = new Action<Exception>(this.context.HandleCashReturnError)
                        }.Call().GetAwaiter();
                        // Completed synchronously: fall through to GetResult. Still pending: save
                        // the awaiter, mark state 0 and return until the builder resumes the
                        // machine.
                        if (!awaiter.IsCompleted)
                        {
                            int pending = 0;
                            state = pending;
                            this.State = pending;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, CashReturnStateMachine>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.awaiter;
                        this.awaiter = default(TaskAwaiter);
                        int running = -1;
                        state = running;
                        this.State = running;
                    }
                    // A faulted call rethrows here, and the catch turns it into a faulted task
                    // rather than a reply.
                    awaiter.GetResult();
                    result = this.context.reply;
                }
                catch (Exception ex)
                {
                    this.State = -2;
                    this.Builder.SetException(ex);
                    return;
                }
                // Only a call that completed without a fault reaches this point and returns the
                // context's reply.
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

        /// <summary>
        /// Holds one securities-return request, the stock account resolved for its exchange type,
        /// and the reply. Api is needed by the unpack handler to extract and format the entrust
        /// number.
        /// </summary>
        private sealed class SecuReturnContext
        {
            public MarginSecuReturnRequest request;
            /// <summary>
            /// Packed into the stock_account slot; the value comes from GetStockAccount, not from
            /// the request.
            /// </summary>
            public string stockaccount;
            public Reply<EntrustResponse> reply;
            public PTradeApi Api;

            /// <summary>
            /// Uses the same declare-then-add scheme as the cash return. Exchange type, stock
            /// account, stock code, amount and withdraw flag take the place of the money fields,
            /// and the AddField and AddValue calls must still match one for one.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void WriteSecuReturnRequest(IT2Packer packer)
            {
                PTradeApi.HeaderPacker.Invoke(packer);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("compact_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("withdraw_flag", T2PackerFieldType.Char, 16000000, 4);
                // As in the cash return, these four table-named fields take ClientGuid,
                // ClientInfo, ClientIP and ClientMAC by position.
                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                packer.AddField("cash_group_prop", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("compact_id_str", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("compact_date", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
                PTradeApi.RequestPacker.Invoke(packer, this.request);
                packer.AddValue(this.request.OpEntrustWay);
                packer.AddValue(this.request.OpStation);
                packer.AddValue(this.request.BranchNo);
                packer.AddValue(this.request.ClientId);
                packer.AddValue(this.request.FundAccount);
                packer.AddValue(this.request.Password);
                packer.AddValue(this.request.UserToken);
                packer.AddValue(this.request.ExchangeType);
                // Taken from the context, which the state machine set before the call, and not
                // from the request.
                packer.AddValue(this.stockaccount);
                packer.AddValue(this.request.StockCode);
                packer.AddValue(this.request.EntrustAmount);
                packer.AddValue(this.request.CompactId);
                packer.AddValue(this.request.EntrustProp);
                packer.AddValue(this.request.WithdrawFlag);
                packer.AddValue(this.request.ClientGuid);
                packer.AddValue(this.request.ClientInfo);
                packer.AddValue(this.request.ClientIP);
                packer.AddValue(this.request.ClientMAC);
                packer.AddValue(this.request.CashGroupProp);
                packer.AddValue(this.request.AssetProp);
                packer.AddValue(this.request.CompactIdStr);
                packer.AddValue(this.request.CompactDate);
                packer.AddValue(this.request.PtEntrustSrc);
                packer.AddValue(this.request.AccountCode);
                packer.AddValue(this.request.AssetNo);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ReadSecuReturnReply(IT2UnPacker unpacker)
            {
                // The response is filled only when no error is on the reply.
                if (!this.reply.HasError)
                {
                    EntrustResponse response = this.reply.Response;
                    // The raw number from ExtractEntrustNo is formatted together with the exchange
                    // type, and the formatted value replaces it.
                    response.EntrustNo = this.Api.ExtractEntrustNo(unpacker);
                    response.EntrustNo = this.Api.FormatMessage(response.EntrustNo, this.request.ExchangeType);
                    // EntrustTime reads init_date and falls back to the current local time as an
                    // HHmmss integer. For example, 14:05:09 gives 140509, and 09:30:00 gives 93000
                    // because parsing drops the leading zero.
                    response.EntrustTime = unpacker.GetInt("init_date", int.Parse(DateTime.Now.ToString("HHmmss")));
                    // These fields are copied from the request, not read from the reply.
                    response.ExchangeType = this.request.ExchangeType;
                    response.StockCode = this.request.StockCode;
                    response.EntrustAmount = this.request.EntrustAmount;
                    response.EntrustProp = this.request.EntrustProp;
                    response.EntrustBS = this.request.EntrustBs;
                    response.EntrustType = this.request.EntrustType;
                    response.FundAccount = this.request.FundAccount;
                    response.CashGroupProp = this.request.CashGroupProp;
                    // Called only after every response field is set, with this call's function
                    // number, so HandleEntrustResponse receives the complete response.
                    UfxCallback.HandleEntrustResponse(response, 362303);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void HandleSecuReturnError(Exception ex)
            {
                this.reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Has the same states as the other machines. Before calling 362303 it gives the context
        /// Api and resolves the stock account, both of which the pack and unpack handlers read.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct SecuReturnStateMachine : IAsyncStateMachine
        {
            public int State;
            public AsyncTaskMethodBuilder<Reply<EntrustResponse>> Builder;
            public MarginSecuReturnRequest request;
            public PTradeApi Api;
            private SecuReturnContext context;
            private TaskAwaiter awaiter;

            [MethodImpl(MethodImplOptions.NoInlining)]
            void IAsyncStateMachine.MoveNext()
            {
                int state = this.State;
                PTradeApi api = this.Api;
                Reply<EntrustResponse> result;
                try
                {
                    TaskAwaiter awaiter;
                    if (state != 0)
                    {
                        this.context = new SecuReturnContext();
                        this.context.request = this.request;
                        this.context.Api = api;
                        this.context.reply = new Reply<EntrustResponse>();
                        // Resolved before the UfxFunction is built, because WriteSecuReturnRequest
                        // packs it when Call runs.
                        this.context.stockaccount = api.GetStockAccount(this.context.request.ExchangeType);
                        awaiter = new UfxFunction(api.SysNodeId)
                        {
                            FunctionNo = 362303,
                            PackerHandler = new Action<IT2Packer>(this.context.WriteSecuReturnRequest),
                            UnPackerHandler = new Action<IT2UnPacker>(this.context.ReadSecuReturnReply),
                            ExceptionHandler = new Action<Exception>(this.context.HandleSecuReturnError)
                        }.Call().GetAwaiter();
                        // Suspends only if Call has not already finished; otherwise it goes
                        // straight on to GetResult.
                        if (!awaiter.IsCompleted)
                        {
                            int pending = 0;
                            state = pending;
                            this.State = pending;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, SecuReturnStateMachine>(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.awaiter;
                        this.awaiter = default(TaskAwaiter);
                        int running = -1;
                        state = running;
                        this.State = running;
                    }
                    // Rethrows a faulted call for the catch below; a reply error set by the
                    // handlers does not throw.
                    awaiter.GetResult();
                    result = this.context.reply;
                }
                catch (Exception ex)
                {
                    this.State = -2;
                    this.Builder.SetException(ex);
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

        private sealed partial class AssureCommitContext
        {
            /// <summary>
            /// Has the same shape as the other contexts: the request to send, the reply to return
            /// and the PTradeApi instance.
            /// </summary>
            public MarginAssureCommitRequest request;
            public Reply<EntrustResponse> reply;
            public PTradeApi Api;
        }

        /// <summary>
        /// Starts the state machine named in the attribute, as the scheme calls in the first-party
        /// piece do: state -1 before Start, and the task is read from the builder afterwards.
        /// </summary>
        [AsyncStateMachine(typeof(PTradeApi.CashReturnStateMachine))]
        public Task<Reply<EntrustResponse>> MarginCashReturn(MarginCashReturnRequest request)
        {
            // A default struct is filled in place and started by reference, so Start runs the
            // first MoveNext synchronously, up to the first incomplete await, before the task is
            // returned.
            PTradeApi.CashReturnStateMachine stateMachine = default(PTradeApi.CashReturnStateMachine);
            stateMachine.Api = this;
            stateMachine.request = request;
            stateMachine.Builder = AsyncTaskMethodBuilder<Reply<EntrustResponse>>.Create();
            // -1 sends the first MoveNext into the branch that builds the context and starts the
            // call.
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            // Read after Start; if the call finished synchronously, this task is already complete
            // when returned.
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Starts the securities-return machine in the same way MarginCashReturn starts the
        /// cash-return one.
        /// </summary>
        [AsyncStateMachine(typeof(PTradeApi.SecuReturnStateMachine))]
        public Task<Reply<EntrustResponse>> MarginSecuReturn(MarginSecuReturnRequest request)
        {
            PTradeApi.SecuReturnStateMachine stateMachine = default(PTradeApi.SecuReturnStateMachine);
            stateMachine.Api = this;
            stateMachine.request = request;
            stateMachine.Builder = AsyncTaskMethodBuilder<Reply<EntrustResponse>>.Create();
            // -1, as in MarginCashReturn, makes the first step resolve the stock account and start
            // the 362303 call.
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

    }
}
