/*
 * Sends two requests through UfxFunction calls on the owner's SysNodeId: a one-shot transfer and a
 * paged holdings query, each returned as a Task and driven by an explicit async state machine
 * struct. SecuTransfer and QuerySecufastStock seed their struct with State -1, the request and a
 * fresh builder, then start it. MoveNext creates a per-call class object whose instance methods
 * become the packer, unpacker and exception callbacks, so the callbacks and the state machine
 * share that object's reply and cursor fields. The stock query re-sends with the last row's
 * position string until an error, a page flag other than '1', an empty page or an empty position
 * string stops it. A third packet builder lays out a dated variant of the paged request from its
 * own context object.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		/// <summary>
		/// Runs SecuTransfer with a single await point. State -1 means not yet started or running,
		/// 0 means suspended on Awaiter, and -2 means the builder's task has been completed.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct SecuTransferStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder<Reply<SecuTransferResponse>> Builder;

			public SecuTransferRequest request;

			public PTradeApi Owner;

			/// <summary>
			/// Per-call data lives in a class object rather than in this struct, so the delegates
			/// handed to UfxFunction stay bound to one heap instance even though the struct may be
			/// copied or boxed by the builder.
			/// </summary>
			private PTradeApi.SecuTransferCall Closure;

			private TaskAwaiter Awaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				PTradeApi api = this.Owner;
				Reply<SecuTransferResponse> result;
				try
				{
					TaskAwaiter awaiter;
					// Any state other than 0 is a fresh start. In practice that is the -1 set by
					// SecuTransfer, so this branch builds and sends the request.
					if (state != 0)
					{
						this.Closure = new PTradeApi.SecuTransferCall();
						this.Closure.request = this.request;
						this.Closure.reply = new Reply<SecuTransferResponse>();
						// The stock account is resolved from the request's exchange type before
						// the packet is built. BuildTransferPacket appends it as the last value,
						// under the same field name that ReadStockQryResult reads back as
						// StockAccount.
						this.Closure.stockAccount = api.GetStockAccount(this.Closure.request.ExchangeType);
						// No UnPackerHandler is set, so nothing in this file copies response rows
						// into the reply. Besides its construction, the reply is changed here only
						// by OnTransferError recording an error message.
						awaiter = new UfxFunction(api.SysNodeId)
						{
							FunctionNo = 362890,
							PackerHandler = new Action<IT2Packer>(this.Closure.BuildTransferPacket),
							ExceptionHandler = new Action<Exception>(this.Closure.OnTransferError)
						}.Call().GetAwaiter();
						// When the call has already finished, execution falls straight through to
						// GetResult without suspending or leaving MoveNext.
						if (!awaiter.IsCompleted)
						{
							this.State = 0;
							this.Awaiter = awaiter;
							// Records State 0 and the awaiter before registering the continuation.
							// The builder later calls MoveNext again, and that call must find both
							// values to take the resume branch.
							this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, PTradeApi.SecuTransferStateMachine>(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						// Resuming: the saved awaiter is taken back and its field cleared, and
						// State returns to -1 while the method runs.
						awaiter = this.Awaiter;
						this.Awaiter = default(TaskAwaiter);
						this.State = -1;
					}
					// If the awaited task faulted, GetResult rethrows. The catch then faults the
					// returned task instead of producing a reply.
					awaiter.GetResult();
					result = this.Closure.reply;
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

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		private sealed partial class SecuTransferCall
		{
			/// <summary>
			/// Written by the state machine before the call and read by the callbacks during it.
			/// The state machine returns reply as the method's result.
			/// </summary>
			public SecuTransferRequest request;
			public Reply<SecuTransferResponse> reply;
			public string stockAccount;

			/// <summary>
			/// Declares the header and seventeen fields, calls RequestPacker, then appends
			/// seventeen values. The field and value lists line up by position, for example the
			/// first Int field with BranchNo, the first Char field with OpEntrustWay, and the last
			/// field with stockAccount. Reordering one list without the other would misalign them.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void BuildTransferPacket(IT2Packer packer)
			{
				PTradeApi.HeaderPacker(packer);
				packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(22460), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(20544), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(31038), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.String, 16000000, 4);
				PTradeApi.RequestPacker(packer, this.request);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.OccurAmount);
				packer.AddValue(this.request.TransDirection);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
				packer.AddValue(this.request.ExchangeType);
				packer.AddValue(this.request.StockCode);
				packer.AddValue(this.request.CrdttransType);
				packer.AddValue(this.stockAccount);
			}

			/// <summary>
			/// Turns a call failure into an error message on the shared reply. The transfer then
			/// completes normally, carrying that error rather than faulting the task.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void OnTransferError(Exception ex)
			{
				this.reply.SetError(ex.Message);
			}
		}

		/// <summary>
		/// Runs QuerySecufastStock as a loop of paged requests with one await point inside the
		/// loop. The State values have the same meanings as in the transfer state machine.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct StockQryStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder<Reply<SecufastStockQryResponse>> Builder;

			public SecufastStockQryRequest request;

			private PTradeApi.StockQryClosure Closure;

			public PTradeApi Owner;

			private TaskAwaiter Awaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				PTradeApi api = this.Owner;
				Reply<SecufastStockQryResponse> result;
				try
				{
					// resuming is true only on the first pass after a resume. It makes the loop
					// skip its stop checks and go straight to GetResult for the pending page.
					bool resuming = state == 0;
					if (!resuming)
					{
						this.Closure = new PTradeApi.StockQryClosure();
						this.Closure.request = this.request;
						// The page flag starts at '1' and the position string starts empty.
						// Together they make the first top-of-loop check pass and send an
						// unpositioned first request.
						this.Closure.pageFlag = '1';
						this.Closure.reply = new Reply<SecufastStockQryResponse>();
						// count is seeded with QueryRequestNum, so a value below 1 stops the loop
						// before any request is sent and returns the new, empty reply.
						this.Closure.count = this.Closure.request.QueryRequestNum;
						this.Closure.positionStr = "";
					}
					while (true)
					{
						TaskAwaiter awaiter;
						if (resuming)
						{
							resuming = false;
							awaiter = this.Awaiter;
							this.Awaiter = default(TaskAwaiter);
							this.State = -1;
						}
						else
						{
							// Paging stops when an error has been recorded, when the last row read
							// carried a page flag other than '1', or when the previous page
							// produced no rows.
							if (this.Closure.reply.HasError || this.Closure.pageFlag != '1' || this.Closure.count < 1)
							{
								break;
							}
							// count is cleared before each request so that after the call it holds
							// that page's row count, because ReadStockQryResult adds one per row.
							this.Closure.count = 0;
							// The three callback delegates are created on the first page and
							// cached on the closure. Later pages reuse the same instances.
							awaiter = new UfxFunction(api.SysNodeId)
							{
								FunctionNo = 362985,
								PackerHandler = this.Closure.PackerHandler ?? (this.Closure.PackerHandler = new Action<IT2Packer>(this.Closure.BuildStockQryPacket)),
								UnPackerHandler = this.Closure.UnPackerHandler ?? (this.Closure.UnPackerHandler = new Action<IT2UnPacker>(this.Closure.ReadStockQryResult)),
								ExceptionHandler = this.Closure.ExceptionHandler ?? (this.Closure.ExceptionHandler = new Action<Exception>(this.Closure.OnStockQryError))
							}.Call().GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								this.State = 0;
								this.Awaiter = awaiter;
								this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, PTradeApi.StockQryStateMachine>(ref awaiter, ref this);
								return;
							}
						}
						awaiter.GetResult();
						// An empty position string from the last row ends paging. Example with
						// QueryRequestNum 50: page one returns 50 rows ending in cursor "X", so
						// the loop continues. If page two returns no rows, positionStr is still
						// "X" and count is 0, so the top check stops the loop.
						if (string.IsNullOrEmpty(this.Closure.positionStr))
						{
							break;
						}
					}
					result = this.Closure.reply;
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

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Holds the shared state for one paged stock query: the request, the cursor and page flag
		/// updated from each response, the accumulated reply, the per-page row count and the cached
		/// callback delegates.
		/// </summary>
		private sealed class StockQryClosure
		{
			/// <summary>
			/// Sixteen fields declared after the header pair by position with the sixteen values
			/// after RequestPacker. The current positionStr goes into the field whose name
			/// ReadStockQryResult also reads back as each row's PositionStr, which carries the
			/// cursor from one page to the next.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void BuildStockQryPacket(IT2Packer packer)
			{
				PTradeApi.HeaderPacker(packer);
				packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(3536), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(6116), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
				PTradeApi.RequestPacker(packer, this.request);
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.AssetProp);
				packer.AddValue(this.positionStr);
				packer.AddValue(this.request.StockCode);
				packer.AddValue(this.request.ExchangeType);
				packer.AddValue(this.request.QueryRequestNum);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
			}

			/// <summary>
			/// Appends one response item per row until the unpacker reports EOF. Missing fields
			/// fall back to the defaults shown, so an absent fund account takes the request's
			/// FundAccount value.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ReadStockQryResult(IT2UnPacker unpacker)
			{
				while (!unpacker.IsEOF)
				{
					List<SecufastStockQryResponse> result = this.reply.Result;
					// The page flag is overwritten on every row and defaults to '1' when the field
					// is missing. Only the last row's value affects the loop check.
					this.pageFlag = unpacker.GetChar(FieldNameTable.FieldNames.Get(17582), '1');
					SecufastStockQryResponse item = new SecufastStockQryResponse
					{
						FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(1032), this.request.FundAccount),
						ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.Get(1002), ""),
						StockAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(4210), ""),
						StockCode = unpacker.GetStr(FieldNameTable.FieldNames.Get(1712), ""),
						StockName = unpacker.GetStr(FieldNameTable.FieldNames.Get(1736), ""),
						StockType = unpacker.GetStr(FieldNameTable.FieldNames.Get(1760), ""),
						HoldAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(16054), 0),
						CurrentAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(7028), 0),
						EnableAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(6768), 0),
						LastPrice = unpacker.GetDouble(FieldNameTable.FieldNames.Get(13388), 0.0),
						CostPrice = unpacker.GetDouble(FieldNameTable.FieldNames.Get(13336), 0.0),
						PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.Get(3536), ""),
						FrozenAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(18882), 0),
						IncomeBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(13464), 0.0),
						MarketValue = unpacker.GetDouble(FieldNameTable.FieldNames.Get(13360), 0.0),
						UnFrozenAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(18912), 0)
					};
					// The cursor likewise ends as the last row's PositionStr. A page with no rows
					// leaves both it and the page flag unchanged.
					this.positionStr = item.PositionStr;
					result.Add(item);
					unpacker.Next();
					int count = this.count;
					this.count = count + 1;
				}
			}

			/// <summary>
			/// After this records an error, the loop's HasError check stops paging before another
			/// request is sent.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void OnStockQryError(Exception ex)
			{
				this.reply.SetError(ex.Message);
			}

			public SecufastStockQryRequest request;

			public string positionStr;

			public Reply<SecufastStockQryResponse> reply;

			public char pageFlag;

			/// <summary>
			/// Set to QueryRequestNum at start and reset to 0 before each request. It holds the
			/// number of rows read from the latest page.
			/// </summary>
			public int count;

			public Action<IT2Packer> PackerHandler;

			public Action<IT2UnPacker> UnPackerHandler;

			public Action<Exception> ExceptionHandler;
		}

		private sealed partial class HisLuckyInfoPageContext
		{
			/// <summary>
			/// Follows the same layout as the stock query packet with StartDate and EndDate added.
			/// Its seventeen fields and seventeen values line up by position, and here StockCode
			/// comes before the positionStr cursor, matching the order of their fields.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void BuildLuckyInfoPacket(IT2Packer packer)
			{
				PTradeApi.HeaderPacker(packer);
				packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8856), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(6472), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(3536), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(6116), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
				PTradeApi.RequestPacker(packer, this.request);
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.AssetProp);
				packer.AddValue(this.request.StartDate);
				packer.AddValue(this.request.EndDate);
				packer.AddValue(this.request.StockCode);
				packer.AddValue(this.positionStr);
				packer.AddValue(this.request.QueryRequestNum);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
			}

			/// <summary>
			/// Has the same shape as StockQryClosure, plus an Api reference. Only
			/// BuildLuckyInfoPacket uses these fields in this file.
			/// </summary>
			public HisLuckyInfoQryRequest request;

			public string positionStr;

			public char pageFlag;

			public Reply<HisLuckyInfoQryResponse> reply;

			public int count;

			public PTradeApi Api;

			public Action<IT2Packer> PackerHandler;

			public Action<IT2UnPacker> UnPackerHandler;

			public Action<Exception> ExceptionHandler;
		}

		/// <summary>
		/// Starts the state machine named in the attribute, as the scheme calls in the first-party
		/// piece do: state -1 before Start, and the task is read from the builder afterwards.
		/// </summary>
		[AsyncStateMachine(typeof(PTradeApi.SecuTransferStateMachine))]
		public Task<Reply<SecuTransferResponse>> SecuTransfer(SecuTransferRequest request)
		{
			// The state machine is a local struct and Start runs its first MoveNext synchronously.
			// The returned task is read from stateMachine.Builder, which Start received by
			// reference, so it is the same builder that the state machine completes.
			PTradeApi.SecuTransferStateMachine stateMachine = default(PTradeApi.SecuTransferStateMachine);
			stateMachine.Owner = this;
			stateMachine.request = request;
			stateMachine.Builder = AsyncTaskMethodBuilder<Reply<SecuTransferResponse>>.Create();
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Same start sequence as SecuTransfer. All paging happens inside the state machine, and
		/// the task completes once with every row collected across pages, or with an exception if a
		/// call faults.
		/// </summary>
		[AsyncStateMachine(typeof(PTradeApi.StockQryStateMachine))]
		public Task<Reply<SecufastStockQryResponse>> QuerySecufastStock(SecufastStockQryRequest request)
		{
			PTradeApi.StockQryStateMachine stateMachine = default(PTradeApi.StockQryStateMachine);
			stateMachine.Owner = this;
			stateMachine.request = request;
			stateMachine.Builder = AsyncTaskMethodBuilder<Reply<SecufastStockQryResponse>>.Create();
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

	}
}
