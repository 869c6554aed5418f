/*
 * Builds and runs remote function calls for an input-confirm query and an enable-buy query, and
 * packs the request for an entrust call. Each call has a context object that holds the request and
 * a fresh Reply. Its Pack method declares the request columns and then adds the values in the same
 * order. Its Unpack method copies named result columns into the reply's Response, and its
 * HandleError records an exception message on the reply. A struct state machine creates the
 * context, binds those methods as handlers on a UfxFunction, awaits Call, and completes its task
 * with the context's reply; HKInputConfirm and QueryHKEnableBuy start these machines.
 */
using System.Threading.Tasks;
using System;
using FieldNameTable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TORREBEX.Communication;


namespace Bribebex.TradeApi
{
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		private sealed partial class InputConfirmContext
		{
			/// <summary>
			/// Set by the state machine before Call, and every value PackInputConfirm sends comes
			/// from here, so it must be assigned before the packer handler runs.
			/// </summary>
			public InputConfirmRequest request;
			/// <summary>
			/// A new Reply is created for each call. UnpackInputConfirm fills its Response and
			/// HandleError sets its error, and the state machine returns this same object as the
			/// task result.
			/// </summary>
			public Reply<InputConfirmResponse> reply;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void PackInputConfirm(IT2Packer packer)
			{
				// The order is: header from HeaderPacker, then the field declarations below, then
				// RequestPacker, then the values.
				HeaderPacker(packer);
				// Seventeen columns are declared here and seventeen values are added below, in the
				// same order, so the Nth AddValue lines up with the Nth AddField. Adding or
				// removing a field means doing the same at the same position in both lists.
				packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
				RequestPacker(packer, this.request);
				// The 1002 and 1712 slots receive ExchangeType and StockCode, the same ids
				// UnpackInputConfirm reads back into the response.
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.AssetProp);
				packer.AddValue(this.request.EntrustProp);
				packer.AddValue(this.request.ExchangeType);
				packer.AddValue(this.request.StockCode);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
				packer.AddValue(this.request.AccountCode);
				packer.AddValue(this.request.AssetNo);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void UnpackInputConfirm(IT2UnPacker unpacker)
			{
				// Reads each result column by name into reply.Response. The second argument is the
				// default passed for that column: an empty string, 0, 0.0, or '0' for DelistFlag
				// and UnderlyFlag.
				InputConfirmResponse response = this.reply.Response;
				response.ExchangeType = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.Get(1002), "");
				response.StockCode = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.Get(1712), "");
				response.StockName = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.Get(1736), "");
				response.StockType = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.Get(1760), "");
				response.MoneyType = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.Get(3650), "");
				response.LastPrice = ((IT2ResultSet)unpacker).GetDouble(FieldNameTable.FieldNames.Get(13388), 0.0);
				response.UpPrice = ((IT2ResultSet)unpacker).GetDouble(FieldNameTable.FieldNames.Get(24486), 0.0);
				response.DownPrice = ((IT2ResultSet)unpacker).GetDouble(FieldNameTable.FieldNames.Get(24506), 0.0);
				response.BuyUnit = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(31310), 0);
				response.SellUnit = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(42798), 0);
				response.HighAmount = ((IT2ResultSet)unpacker).GetDouble(FieldNameTable.FieldNames.Get(9216), 0.0);
				response.LowAmount = ((IT2ResultSet)unpacker).GetDouble(FieldNameTable.FieldNames.Get(9242), 0.0);
				response.EnableAmount = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(6768), 0);
				response.DelistFlag = ((IT2ResultSet)unpacker).GetChar(FieldNameTable.FieldNames.Get(24828), '0');
				response.DelistDate = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(24854), 0);
				response.ParValue = ((IT2ResultSet)unpacker).GetDouble(FieldNameTable.FieldNames.Get(26408), 0.0);
				response.UnderlyFlag = ((IT2ResultSet)unpacker).GetChar(FieldNameTable.FieldNames.Get(42820), '0');
				response.AmountPerHand = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(6194), 0);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void HandleError(Exception ex)
			{
				// Only ex.Message is kept on the reply; the exception's type and stack are not
				// stored here.
				this.reply.SetError(ex.Message);
			}
		}

		/// <summary>
		/// Drives one HKInputConfirm call. state is -1 before start and while running, 0 while
		/// waiting on Call, and -2 once the task has a result or an exception.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct HKInputConfirmStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder<Reply<InputConfirmResponse>> builder;

			public InputConfirmRequest request;

			public PTradeApi api;

			/// <summary>
			/// Kept in a field rather than a local, so the reply built on the first entry is still
			/// reachable when MoveNext resumes after the await.
			/// </summary>
			private InputConfirmContext context;

			/// <summary>
			/// Holds the pending awaiter between the MoveNext that suspends and the one that
			/// resumes.
			/// </summary>
			private TaskAwaiter awaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				// currentState == 0 only when resuming after a suspension. Any other value means a first
				// entry that has to build the context and start the call.
				int currentState = this.state;
				PTradeApi owner = this.api;
				Reply<InputConfirmResponse> reply;
				try
				{
					TaskAwaiter taskAwaiter;
					if (currentState != 0)
					{
						// Setup runs once: a new context, the request copied in, and a new Reply
						// for the handlers to fill.
						InputConfirmContext confirmContext = this.context = new InputConfirmContext();
						confirmContext.request = this.request;
						confirmContext.reply = new Reply<InputConfirmResponse>();
						// Pack, Unpack and HandleError of the same context are bound as delegates,
						// so all three act on this context's request and reply. SysNodeId comes
						// from the owning PTradeApi.
						taskAwaiter = new UfxFunction(owner.SysNodeId)
						{
							FunctionNo = 362835,
							PackerHandler = confirmContext.PackInputConfirm,
							UnPackerHandler = confirmContext.UnpackInputConfirm,
							ExceptionHandler = confirmContext.HandleError
						}.Call().GetAwaiter();
						// If Call has already finished, execution falls through to GetResult
						// without suspending.
						if (!taskAwaiter.IsCompleted)
						{
							int awaitingState = 0;
							currentState = awaitingState;
							// state and awaiter are written before AwaitUnsafeOnCompleted because
							// the builder resumes from its own copy of this struct, taken through
							// the ref. Fields set after that call would not be seen on resume.
							this.state = awaitingState;
							this.awaiter = taskAwaiter;
							// Schedules MoveNext to run again when the Call task completes, then
							// returns, leaving the builder's task incomplete for the caller.
							this.builder.AwaitUnsafeOnCompleted<TaskAwaiter, HKInputConfirmStateMachine>(ref taskAwaiter, ref this);
							return;
						}
					}
					else
					{
						taskAwaiter = this.awaiter;
						// Clears the stored awaiter so the field no longer references the finished
						// task.
						this.awaiter = default(TaskAwaiter);
						int runningState = -1;
						currentState = runningState;
						this.state = runningState;
					}
					// GetResult rethrows a failure of the Call task, which the catch turns into a
					// faulted result task. On success, the result is the context's reply, not a
					// value from the awaited task.
					taskAwaiter.GetResult();
					reply = this.context.reply;
				}
				catch (Exception exception)
				{
					// -2 marks completion on both the fault path and the success path.
					this.state = -2;
					this.builder.SetException(exception);
					return;
				}
				this.state = -2;
				this.builder.SetResult(reply);
			}

			[DebuggerHidden]
			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				// Forwards to the builder, which uses it when the struct is boxed for an await.
				this.builder.SetStateMachine(stateMachine);
			}
		}

		private sealed class EnableBuyQryContext
		{
			public EnableBuyQryRequest request;

			/// <summary>
			/// Resolved from the request's ExchangeType by the state machine before Call, and
			/// packed in the slot right after ClientId.
			/// </summary>
			public string stockAccount;

			public Reply<EnableBuyQryResponse> reply;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public EnableBuyQryContext()
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void PackEnableBuyQry(IT2Packer packer)
			{
				// Nineteen fields and then nineteen values in matching order. Compared with the
				// input-confirm packer, this adds 4210 for stockAccount and 488, 394 and 4378 for
				// EntrustPrice, EntrustBs and MaxPriceLevels, and it drops 612 and 4240.
				HeaderPacker(packer);
				packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.Double, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(4378), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
				RequestPacker(packer, this.request);
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.stockAccount);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.AssetProp);
				packer.AddValue(this.request.ExchangeType);
				packer.AddValue(this.request.StockCode);
				packer.AddValue(this.request.EntrustPrice);
				packer.AddValue(this.request.EntrustBs);
				packer.AddValue(this.request.MaxPriceLevels);
				packer.AddValue(this.request.EntrustProp);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void UnpackEnableBuyQry(IT2UnPacker unpacker)
			{
				EnableBuyQryResponse response = this.reply.Response;
				response.EnableAmount = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(6768), 0);
				// FindColIndex returns -1 when the result has no such column; EnableBuyAmount then
				// falls back to the 6768 column that also fills EnableAmount. Example: a result
				// with 6768 = 500 and no 25326 gives EnableAmount 500 and EnableBuyAmount 500; if
				// 25326 = 300 is present, EnableBuyAmount is 300.
				if (((IT2ResultSet)unpacker).FindColIndex(FieldNameTable.FieldNames.Get(25326)) == -1)
				{
					response.EnableBuyAmount = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(6768), 0);
				}
				else
				{
					response.EnableBuyAmount = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(25326), 0);
				}
				// The sell side uses the same fallback. With neither 25326 nor 25364 present, all
				// three amounts end up equal to the 6768 value.
				if (((IT2ResultSet)unpacker).FindColIndex(FieldNameTable.FieldNames.Get(25364)) == -1)
				{
					response.EnableSellAmount = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(6768), 0);
				}
				else
				{
					response.EnableSellAmount = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.Get(25364), 0);
				}
				response.EnableBalance = ((IT2ResultSet)unpacker).GetDouble(FieldNameTable.FieldNames.Get(5818), 0.0);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void HandleError(Exception ex)
			{
				this.reply.SetError(ex.Message);
			}
		}

		/// <summary>
		/// Same states and flow as HKInputConfirmStateMachine, but it uses an EnableBuyQryContext
		/// and passes function number 362836.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct EnableBuyQryStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder<Reply<EnableBuyQryResponse>> builder;

			public EnableBuyQryRequest request;

			public PTradeApi api;

			private EnableBuyQryContext context;

			private TaskAwaiter awaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int currentState = this.state;
				PTradeApi owner = this.api;
				Reply<EnableBuyQryResponse> reply;
				try
				{
					TaskAwaiter taskAwaiter;
					if (currentState != 0)
					{
						EnableBuyQryContext queryContext = this.context = new EnableBuyQryContext();
						queryContext.request = this.request;
						queryContext.reply = new Reply<EnableBuyQryResponse>();
						// GetStockAccount runs on the first entry, before Call is issued, so the
						// packer sees an account that is already resolved. Because Start runs this
						// first MoveNext synchronously, it runs on the thread that called
						// QueryHKEnableBuy.
						queryContext.stockAccount = owner.GetStockAccount(queryContext.request.ExchangeType);
						taskAwaiter = new UfxFunction(owner.SysNodeId)
						{
							FunctionNo = 362836,
							PackerHandler = queryContext.PackEnableBuyQry,
							UnPackerHandler = queryContext.UnpackEnableBuyQry,
							ExceptionHandler = queryContext.HandleError
						}.Call().GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							int awaitingState = 0;
							currentState = awaitingState;
							this.state = awaitingState;
							this.awaiter = taskAwaiter;
							this.builder.AwaitUnsafeOnCompleted<TaskAwaiter, EnableBuyQryStateMachine>(ref taskAwaiter, ref this);
							return;
						}
					}
					else
					{
						taskAwaiter = this.awaiter;
						this.awaiter = default(TaskAwaiter);
						int runningState = -1;
						currentState = runningState;
						this.state = runningState;
					}
					// The task result is the context reply that the unpack or error handler filled
					// during Call.
					taskAwaiter.GetResult();
					reply = this.context.reply;
				}
				catch (Exception exception)
				{
					this.state = -2;
					this.builder.SetException(exception);
					return;
				}
				this.state = -2;
				this.builder.SetResult(reply);
			}

			[DebuggerHidden]
			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.builder.SetStateMachine(stateMachine);
			}
		}

		private sealed partial class EntrustContext
		{
			public EntrustRequest request;

			/// <summary>
			/// Packed into the 4210 slot after ClientId, as in the enable-buy query, and must be
			/// set before PackEntrust runs.
			/// </summary>
			public string stockAccount;

			public Reply<EntrustResponse> reply;

			public PTradeApi Owner;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public EntrustContext()
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void PackEntrust(IT2Packer packer)
			{
				// Twenty-four fields and twenty-four values in matching order. Relative to the
				// enable-buy packer, this adds 456 for EntrustAmount, 612 and 4240 for AccountCode
				// and AssetNo, and 25404 and 8936 at the end for RegisteSureFlag and PtEntrustSrc.
				HeaderPacker(packer);
				packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.Double, 16000000, 4);
				// From here 1328 comes before 4378, the reverse of the enable-buy packer, and the
				// values below swap EntrustProp and MaxPriceLevels to match, so each id keeps the
				// same request value.
				packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(4378), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(25404), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.Int, 16000000, 4);
				RequestPacker(packer, this.request);
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.stockAccount);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.AssetProp);
				packer.AddValue(this.request.ExchangeType);
				packer.AddValue(this.request.StockCode);
				// EntrustAmount sits between StockCode and EntrustPrice to match the 456 Int
				// declaration.
				packer.AddValue(this.request.EntrustAmount);
				packer.AddValue(this.request.EntrustPrice);
				packer.AddValue(this.request.EntrustBs);
				packer.AddValue(this.request.EntrustProp);
				packer.AddValue(this.request.MaxPriceLevels);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
				packer.AddValue(this.request.AccountCode);
				packer.AddValue(this.request.AssetNo);
				packer.AddValue(this.request.RegisteSureFlag);
				packer.AddValue(this.request.PtEntrustSrc);
			}
		}

		/// <summary>
		/// Starts the state machine named in the attribute, as the scheme calls in the first-party
		/// piece do: state -1 before Start, and the task is read from the builder afterwards.
		/// </summary>
		[AsyncStateMachine(typeof(PTradeApi.HKInputConfirmStateMachine))]
		public Task<Reply<InputConfirmResponse>> HKInputConfirm(InputConfirmRequest request)
		{
			// A default struct gets the owner, the request and a new builder. Start then runs the
			// first MoveNext synchronously, so the context is built and Call is issued before this
			// method returns.
			PTradeApi.HKInputConfirmStateMachine stateMachine = default(PTradeApi.HKInputConfirmStateMachine);
			stateMachine.api = this;
			stateMachine.request = request;
			stateMachine.builder = AsyncTaskMethodBuilder<Reply<InputConfirmResponse>>.Create();
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			// This task is already complete if Call finished without suspending.
			return stateMachine.builder.Task;
		}

		/// <summary>
		/// Uses the same start sequence as HKInputConfirm. GetStockAccount and Call both run inside
		/// Start, before the task is returned.
		/// </summary>
		[AsyncStateMachine(typeof(PTradeApi.EnableBuyQryStateMachine))]
		public Task<Reply<EnableBuyQryResponse>> QueryHKEnableBuy(EnableBuyQryRequest request)
		{
			PTradeApi.EnableBuyQryStateMachine stateMachine = default(PTradeApi.EnableBuyQryStateMachine);
			stateMachine.api = this;
			stateMachine.request = request;
			stateMachine.builder = AsyncTaskMethodBuilder<Reply<EnableBuyQryResponse>>.Create();
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

	}
}
