/*
 * Sends three UfxFunction calls, with function numbers 362227, 362232 and 362224, each through an
 * async method that returns the Reply filled for that call. Each public method sets up a struct
 * state machine with State -1 and starts it. The first MoveNext builds a per-call state object
 * that holds the request and a fresh Reply, binds that object's pack, unpack and error methods as
 * the UfxFunction handlers, and awaits Call. If Call is still pending, MoveNext resumes once with
 * State 0. The state object's Reply becomes the task result.
 */
using System.Threading.Tasks;
using System;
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
		private sealed partial class EntrustState
		{
			/// <summary>
			/// WritePacker serializes this request; the state machine sets it before Call is built.
			/// </summary>
			public ExtfinCbsEntrustRequest request;
			/// <summary>
			/// Created before Call because ReadResponse fills its Response and HandleError records
			/// failure text on it; this same instance becomes the task result.
			/// </summary>
			public Reply<ExtfinCbsEntrustResponse> reply;
			/// <summary>
			/// Used only to reach ExtractEntrustNo while unpacking.
			/// </summary>
			public PTradeApi Owner;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void WritePacker(IT2Packer packer)
			{
				// HeaderPacker runs before any request field is declared, and RequestPacker runs
				// before any request value is added; all three packers keep both calls in these
				// positions.
				PTradeApi.HeaderPacker.Invoke(packer);
				// Twenty-one fields are declared and twenty-one values added below, paired by
				// position. The first field (Char) takes OpEntrustWay, the third (Int) takes
				// BranchNo, the nineteenth and twentieth (Int) take DisposalFlag and GraceDays,
				// and the last takes CbpconferId. Inserting a field without a value at the same
				// index shifts every later value into the wrong column.
				packer.AddField(FieldNameTable.FieldNames.Lookup(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(2732), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(394), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8440), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(9556), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(31704), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(32916), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(32948), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(28978), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(32852), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(32882), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(11486), T2PackerFieldType.String, 16000000, 4);
				// Values start only after every field has been declared.
				PTradeApi.RequestPacker.Invoke(packer, this.request);
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.AssetProp);
				packer.AddValue(this.request.EntrustBs);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
				packer.AddValue(this.request.EntrustBalance);
				packer.AddValue(this.request.ExpireYearRate);
				packer.AddValue(this.request.OrigReportId);
				packer.AddValue(this.request.OriginalDate);
				packer.AddValue(this.request.DateBack);
				packer.AddValue(this.request.DisposalFlag);
				packer.AddValue(this.request.GraceDays);
				packer.AddValue(this.request.CbpconferId);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ReadResponse(IT2UnPacker unpacker)
			{
				var response = this.reply.Response;
				// Uses the owner's shared extractor, so this reply and the confirm reply parse the
				// entrust number the same way. The serial number is read as a string and defaults
				// to empty.
				response.EntrustNo = this.Owner.ExtractEntrustNo(unpacker);
				response.SerialNo = unpacker.GetStr(FieldNameTable.FieldNames.Lookup(6678), "");
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void HandleError(Exception ex)
			{
				// Only the message text is kept on the reply; the exception object itself is not
				// stored.
				this.reply.SetError(ex.Message);
			}
		}

		/// <summary>
		/// Drives ExtfinCbsEntrust. State is -1 before the first step, 0 while suspended on Call,
		/// and -2 once finished. At the first suspension the builder moves the struct to the heap,
		/// so every value needed after resuming must live in a field.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ExtfinCbsEntrustStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder<Reply<ExtfinCbsEntrustResponse>> Builder;

			public ExtfinCbsEntrustRequest request;

			public PTradeApi Owner;

			/// <summary>
			/// Created on the first step and kept across the suspension, so the handlers and the
			/// resumed step share one Reply.
			/// </summary>
			private PTradeApi.EntrustState Context;

			/// <summary>
			/// Holds the pending awaiter only while State is 0.
			/// </summary>
			private TaskAwaiter Awaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				// Any State other than 0 is treated as a fresh start.
				var state = this.State;
				var owner = this.Owner;
				Reply<ExtfinCbsEntrustResponse> result;
				try
				{
					TaskAwaiter awaiter;
					if (state != 0)
					{
						// Built before the UfxFunction so the delegates below are bound to this
						// call's Context.
						this.Context = new PTradeApi.EntrustState();
						this.Context.request = this.request;
						this.Context.Owner = this.Owner;
						this.Context.reply = new Reply<ExtfinCbsEntrustResponse>();
						awaiter = new UfxFunction(owner.SysNodeId)
						{
							FunctionNo = 362227, PackerHandler = new Action<IT2Packer>(this.Context.WritePacker), UnPackerHandler = new Action<IT2UnPacker>(this.Context.ReadResponse),
							ExceptionHandler = new Action<Exception>(this.Context.HandleError)
						}.Call().GetAwaiter();
						// If Call has already finished, the method does not suspend and reads the
						// result in the same pass.
						if (!awaiter.IsCompleted)
						{
							// State and Awaiter must be stored before AwaitUnsafeOnCompleted,
							// because the continuation can run MoveNext again as soon as it is
							// registered.
							state = (this.State = 0);
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter,
								ref this);
							return;
						}

					}
					else
					{
						// On resume, the awaiter is taken from the field and the field is cleared,
						// and the machine is marked running (-1) again.
						awaiter = this.Awaiter;
						this.Awaiter = default(TaskAwaiter);
						state = (this.State = -1);
					}

					// GetResult rethrows any exception from Call's task. The catch below then
					// turns it into a faulted task instead of a Reply.
					awaiter.GetResult();
					// Returns the Context's Reply, the same instance the handlers wrote into.
					result = this.Context.reply;
				}
				catch (Exception exception)
				{
					// Both exits set -2 before completing the builder.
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
				// Required by the interface; it only forwards the heap copy to the builder.
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Per-call state for ExtfinCbsConfirm. It has the same shape as EntrustState, with a
		/// different field list.
		/// </summary>
		private sealed class ConfirmState
		{
			public ExtfinCbsConfirmRequest request;
			public Reply<ExtfinCbsConfirmResponse> reply;
			public PTradeApi Owner;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void WritePacker(IT2Packer packer)
			{
				PTradeApi.HeaderPacker.Invoke(packer);
				// Fifteen fields are paired by position with the fifteen values added after
				// RequestPacker. For example, the eighth field (String) takes TraderId and the
				// tenth (Char) takes TprtransStatus.
				packer.AddField(FieldNameTable.FieldNames.Lookup(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(32830), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(32978), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(32996), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(2732), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8440), T2PackerFieldType.String, 16000000, 4);
				PTradeApi.RequestPacker.Invoke(packer, this.request);
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.TraderId);
				packer.AddValue(this.request.ExecId);
				packer.AddValue(this.request.TprtransStatus);
				packer.AddValue(this.request.AssetProp);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ReadResponse(IT2UnPacker unpacker)
			{
				var response = this.reply.Response;
				// Parsed exactly like the entrust reply.
				response.EntrustNo = this.Owner.ExtractEntrustNo(unpacker);
				response.SerialNo = unpacker.GetStr(FieldNameTable.FieldNames.Lookup(6678),
					"");
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void HandleError(Exception ex)
			{
				this.reply.SetError(ex.Message);
			}
		}

		/// <summary>
		/// Same states as the entrust machine (-1 start, 0 suspended, -2 done), for function
		/// 362232.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ConfirmStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder<Reply<ExtfinCbsConfirmResponse>> Builder;

			public ExtfinCbsConfirmRequest request;

			public PTradeApi Owner;

			private ConfirmState Context;

			private TaskAwaiter Awaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				var state = this.State;
				var owner = this.Owner;
				Reply<ExtfinCbsConfirmResponse> result;
				try
				{
					TaskAwaiter awaiter;
					if (state != 0)
					{
						this.Context = new ConfirmState();
						this.Context.request = this.request;
						this.Context.Owner = this.Owner;
						this.Context.reply = new Reply<ExtfinCbsConfirmResponse>();
						awaiter = new UfxFunction(owner.SysNodeId)
						{
							FunctionNo = 362232, PackerHandler = new Action<IT2Packer>(this.Context.WritePacker), UnPackerHandler = new Action<IT2UnPacker>(this.Context.ReadResponse),
							ExceptionHandler = new Action<Exception>(this.Context.HandleError)
						}.Call().GetAwaiter();
						// A synchronous completion skips the suspension, as in the entrust
						// machine.
						if (!awaiter.IsCompleted)
						{
							state = (this.State = 0);
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}

					}
					else
					{
						awaiter = this.Awaiter;
						this.Awaiter = default;
						state = (this.State = -1);
					}

					awaiter.GetResult();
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

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Per-call state for ExtfinWithdraw. It has no Owner, so the state machine resolves the
		/// stock account beforehand and stores it here.
		/// </summary>
		private sealed class WithdrawState
		{
			public ExtfinWithdrawRequest request;
			/// <summary>
			/// Resolved from the request's ExchangeType before Call, and packed as the fifth value.
			/// </summary>
			public string stockAccount;
			public Reply<ExtfinWithdrawResponse> reply;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void WritePacker(IT2Packer packer)
			{
				PTradeApi.HeaderPacker.Invoke(packer);
				// Fourteen fields are paired by position. The fifth takes stockAccount, the eighth
				// takes UserToken, the ninth (Lookup 346) takes the trimmed EntrustNo, and the
				// last (Int) takes PtEntrustSrc.
				packer.AddField(FieldNameTable.FieldNames.Lookup(5508), T2PackerFieldType.Char, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(5540), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(1690), T2PackerFieldType.Int, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(3628), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(4210), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(1032), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(94), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(142), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(346), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8686), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8712), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8418), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8440), T2PackerFieldType.String, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.Lookup(8936), T2PackerFieldType.Int, 16000000, 4);
				PTradeApi.RequestPacker.Invoke(packer, this.request);
				packer.AddValue(this.request.OpEntrustWay);
				packer.AddValue(this.request.OpStation);
				packer.AddValue(this.request.BranchNo);
				packer.AddValue(this.request.ClientId);
				packer.AddValue(this.stockAccount);
				packer.AddValue(this.request.FundAccount);
				packer.AddValue(this.request.Password);
				packer.AddValue(this.request.UserToken);
				packer.AddValue(this.request.EntrustNo);
				packer.AddValue(this.request.ClientGuid);
				packer.AddValue(this.request.ClientInfo);
				packer.AddValue(this.request.ClientIP);
				packer.AddValue(this.request.ClientMAC);
				packer.AddValue(this.request.PtEntrustSrc);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ReadResponse(IT2UnPacker unpacker)
			{
				var response = this.reply.Response;
				// Reads the same field id (346) that carried EntrustNo in the request. When the
				// field is absent, the fallback is the request's EntrustNo, which was already
				// reduced to its first segment.
				response.EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.Lookup(346),
					this.request.EntrustNo);
				// Here the serial number is read as an int defaulting to 0, whereas the entrust
				// and confirm replies read it as a string.
				response.SerialNo = unpacker.GetInt(FieldNameTable.FieldNames.Lookup(6678), 0);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void HandleError(Exception ex)
			{
				this.reply.SetError(ex.Message);
			}
		}

		/// <summary>
		/// Same states as the other two machines, for function 362224. Its first step also prepares
		/// the request before packing.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ExtfinWithdrawStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder<Reply<ExtfinWithdrawResponse>> Builder;

			public ExtfinWithdrawRequest request;

			public PTradeApi Owner;

			private WithdrawState Context;

			private TaskAwaiter Awaiter;

			[MethodImpl(MethodImplOptions.NoInlining)]
			void IAsyncStateMachine.MoveNext()
			{
				var state = this.State;
				var owner = this.Owner;
				Reply<ExtfinWithdrawResponse> result;
				try
				{
					TaskAwaiter awaiter;
					if (state != 0)
					{
						this.Context = new WithdrawState();
						this.Context.request = this.request;
						this.Context.reply = new Reply<ExtfinWithdrawResponse>();
						// EntrustNo is replaced by its first segment before packing. Both the
						// packed value and ReadResponse's fallback therefore use the trimmed form.
						this.Context.request.EntrustNo = owner.GetFirstSegment(this.Context.request.EntrustNo);
						// Looked up here because WithdrawState has no Owner to ask during packing.
						this.Context.stockAccount = owner.GetStockAccount(this.Context.request.ExchangeType);
						awaiter = new UfxFunction(owner.SysNodeId)
						{
							FunctionNo = 362224, PackerHandler = new Action<IT2Packer>(this.Context.WritePacker), UnPackerHandler = new Action<IT2UnPacker>(this.Context.ReadResponse),
							ExceptionHandler = new Action<Exception>(this.Context.HandleError)
						}.Call().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							state = (this.State = 0);
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}

					}
					else
					{
						awaiter = this.Awaiter;
						this.Awaiter = default;
						state = (this.State = -1);
					}

					// Rethrown failures fault the task, as in the entrust machine.
					awaiter.GetResult();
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

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		private sealed partial class BprBpuEntrustState
		{
			/// <summary>
			/// Holds the same request, reply and owner trio as EntrustState, for the BprBpu entrust
			/// request and response types.
			/// </summary>
			public ExtfinCbsBprBpuEntrustRequest request;
			public Reply<ExtfinCbsBprBpuEntrustResponse> reply;
			public PTradeApi Owner;
		}

		/// <summary>
		/// Starts the state machine named in the attribute, as the scheme calls in the first-party
		/// piece do: state -1 before Start, and the task is read from the builder afterwards.
		/// </summary>
		[AsyncStateMachine(typeof(PTradeApi.ExtfinCbsEntrustStateMachine))]
		public Task<Reply<ExtfinCbsEntrustResponse>> ExtfinCbsEntrust(ExtfinCbsEntrustRequest request)
		{
			// The machine starts as a local struct. Builder.Start runs the first MoveNext
			// synchronously, so Call is issued before this method returns.
			PTradeApi.ExtfinCbsEntrustStateMachine stateMachine = default(PTradeApi.ExtfinCbsEntrustStateMachine);
			stateMachine.Owner = this;
			stateMachine.request = request;
			stateMachine.Builder = AsyncTaskMethodBuilder<Reply<ExtfinCbsEntrustResponse>>.Create();
			// -1 routes the first MoveNext into the start branch; 0 would be taken as a resume
			// with no stored awaiter.
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			// The Task is read after Start. If Call finished synchronously, the task is already
			// complete.
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Same setup as ExtfinCbsEntrust, for the confirm machine.
		/// </summary>
		[AsyncStateMachine(typeof(PTradeApi.ConfirmStateMachine))]
		public Task<Reply<ExtfinCbsConfirmResponse>> ExtfinCbsConfirm(ExtfinCbsConfirmRequest request)
		{
			PTradeApi.ConfirmStateMachine stateMachine = default(PTradeApi.ConfirmStateMachine);
			stateMachine.Owner = this;
			stateMachine.request = request;
			stateMachine.Builder = AsyncTaskMethodBuilder<Reply<ExtfinCbsConfirmResponse>>.Create();
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Same setup. The withdraw machine's first step also trims EntrustNo and looks up the
		/// stock account before calling.
		/// </summary>
		[AsyncStateMachine(typeof(PTradeApi.ExtfinWithdrawStateMachine))]
		public Task<Reply<ExtfinWithdrawResponse>> ExtfinWithdraw(ExtfinWithdrawRequest request)
		{
			PTradeApi.ExtfinWithdrawStateMachine stateMachine = default(PTradeApi.ExtfinWithdrawStateMachine);
			stateMachine.Owner = this;
			stateMachine.request = request;
			stateMachine.Builder = AsyncTaskMethodBuilder<Reply<ExtfinWithdrawResponse>>.Create();
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

	}
}
