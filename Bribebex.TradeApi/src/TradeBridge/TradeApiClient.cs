/*
 * Turns a callback-driven native trading API into blocking request and reply calls. A caller
 * registers a ResponseWaitHandle in tempPacket with NewRequest, SendRequest or
 * CreateDetachedRequest. The matching callback then marshals the native record behind pData into
 * that handle's reply and calls Set on it. Query callbacks find their handle by requestId, while
 * order pushes and order errors find it by order reference, front id, session id and a pending
 * flag. SendRequest also passes each caller through a background throttle that releases one queued
 * caller at a time, and entries stay in tempPacket until RemoveRequest deletes them.
 */
using System;
using FieldNameTable;
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.TradeApi.CTP;
using Bribebex.Models.OrderDetailRecord;
using Bribebex.Models.AccountCredentials;
using Bribebex.Models.InstrumentRecord;
using Bribebex.Models.InvestorAccountRecord;
using TradeApi.Responses;
using Trading.Records.Snapshot;
using Trading.Records.Notice;
using Trading.Records.Settlement;
using Trading.Records.Quote;
using Trading.Records.Account;
using Trading.Records.Rate;
using App.Records.ShortCodeRecord;

namespace TradeBridge
{
	/// <summary>
	/// Every callback handler is protected virtual, so a subclass can override any one of them. The
	/// delegates in Callbacks are bound in the constructor and still dispatch to the override. Each
	/// non-empty base handler either completes a registered request or raises one of the four
	/// events, and OnEntrustPush does both.
	/// </summary>
	internal class TradeApiClient
	{
		/// <summary>
		/// Guards every read and write of tempPacket, including the full value scan in
		/// FindOrderRequest. Every tempPacket access in this class takes this lock, and a new
		/// access must take it too, or it could see the table while another thread is changing it.
		/// </summary>
		private readonly object lockTempPacket = new object();

		/// <summary>
		/// Guards only RequestCounter. Because it is separate from lockTempPacket, handing out an
		/// id never waits behind a table scan or lookup.
		/// </summary>
		private readonly object lockTempId = new object();

		/// <summary>
		/// Maps a key to its ResponseWaitHandle. Keys are boxed int ids from NewRequest or any
		/// object given to CreateDetachedRequest. Hashtable compares keys with Equals, so an int id
		/// and a key of another type never match each other.
		/// </summary>
		private Hashtable tempPacket = new Hashtable();

		/// <summary>
		/// Holds one AutoResetEvent for each SendRequest caller still waiting for its turn. A
		/// BlockingCollection created without a backing collection uses a ConcurrentQueue, so the
		/// throttle releases callers in the order they were added.
		/// </summary>
		private BlockingCollection<AutoResetEvent> queueQuery = new BlockingCollection<AutoResetEvent>();

		/// <summary>
		/// Raised from OnFrontConnected with no arguments. The reason code that handler receives is
		/// not forwarded.
		/// </summary>
		public event FutuConnectedEventHandler Connected;

		/// <summary>
		/// Raised from RaiseDisconnected, after any caller waiting under the detached key has been
		/// set.
		/// </summary>
		public event FutuConnectedEventHandler Disconnected;

		/// <summary>
		/// Raised from OnEntrustPush for every push whose pData is not null, after any matching
		/// waits have been completed.
		/// </summary>
		public event FutuEntrustReturnEventHandler EntrustReturn;

		/// <summary>
		/// Raised from OnDealPush for every push whose pData is not null. No request is completed
		/// along the way.
		/// </summary>
		public event FutuDealReturnEventHandler DealReturn;

		/// <summary>
		/// Assigned only in the constructor, and the private setter keeps outside code from
		/// replacing it. Each slot wraps one handler of this class, and because the handlers are
		/// virtual, a slot calls the subclass override when one exists.
		/// </summary>
		public SnapshotRecord Callbacks { get; private set; }

		/// <summary>
		/// Holds the next id to hand out, and only NextRequestId changes it. Unless the project
		/// compiles with overflow checking, adding one to int.MaxValue wraps to int.MinValue, and
		/// ids continue from there.
		/// </summary>
		protected int RequestCounter { get; private set; }

		/// <summary>
		/// Binds every callback slot to its handler, then starts a throttle task that belongs to
		/// this instance alone. Each TradeApiClient therefore paces only its own SendRequest
		/// callers, and two instances do not share a pacing queue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TradeApiClient()
		{
			// Each delegate is kept reachable through Callbacks for as long as this client lives.
			Callbacks = new SnapshotRecord
			{
				DisconnectedSlot = new App.Callbacks.Notification.SimpleNotificationHandler(RaiseDisconnected),
				FrontConnectedSlot = new global::OnFrontDisconnected(OnFrontConnected),
				HeartBeatWarningSlot = new Bribebex.Callbacks.TimeLapse.TimeLapseHandler(OnHeartBeatWarning),
				EntrustResponseSlot = new Bribebex.Callbacks.AuthenticateResponse.AuthenticateResponseHandler(OnEntrustResponse),
				LoginResponseSlot = new App.Callbacks.UserLogin.UserLoginHandler(OnLoginResponse),
				LogoutResponseSlot = new Bribebex.Callbacks.UserLogout.UserLogoutHandler(OnLogoutResponse),
				ModifyPwdResponseSlot = new Bribebex.Callbacks.UserPasswordUpdate.UserPasswordUpdateHandler(OnModifyPwdResponse),
				TradingAccountPasswordUpdateResponseSlot = new global::OnTradingAccountPasswordUpdate(OnTradingAccountPasswordUpdateResponse),
				CancelResponseSlot = new Bribebex.Callbacks.InputOrder.InputOrderHandler(OnCancelResponse),
				ParkedOrderResponseSlot = new App.Callbacks.ParkedOrder.ParkedOrderHandler(OnParkedOrderResponse),
				ParkedOrderActionResponseSlot = new global::OnParkedOrderActionReturned(OnParkedOrderActionResponse),
				OrderResponseSlot = new global::OnInputOrderAction(OnOrderResponse),
				MaxOrderAmountResponseSlot = new global::OnQueryMaxOrderVolume(OnMaxOrderAmountResponse),
				GenericReplySlot = new Trading.Callbacks.SettlementInfo.SettlementInfoHandler(OnGenericReply),
				RemoveParkedOrderResponseSlot = new Trading.Callbacks.RemoveParked.RemoveParkedHandler(OnRemoveParkedOrderResponse),
				RemoveParkedOrderActionResponseSlot = new global::OnRemoveParkedOrderAction(OnRemoveParkedOrderActionResponse),
				ExecOrderInsertResponseSlot = new global::OnInputExecOrderReply(OnExecOrderInsertResponse),
				ExecOrderActionResponseSlot = new Trading.Callbacks.ExecOrder.ExecOrderResponseHandler(OnExecOrderActionResponse),
				ForQuoteInsertResponseSlot = new Trading.Callbacks.QuoteInput.QuoteInputResponseHandler(OnForQuoteInsertResponse),
				QuoteInsertResponseSlot = new Bribebex.Callbacks.InputQuoteReply.InputQuoteReplyHandler(OnQuoteInsertResponse),
				QuoteActionResponseSlot = new Bribebex.Callbacks.InputQuoteAction.InputQuoteActionHandler(OnQuoteActionResponse),
				CombActionInsertResponseSlot = new Trading.Callbacks.OptionCombAction.OptionCombActionHandler(OnCombActionInsertResponse),
				QryEntrustResponseSlot = new Bribebex.Callbacks.OrderReply.OrderReplyHandler(OnQryEntrustResponse),
				QryDealResponseSlot = new Bribebex.Callbacks.TradeReply.TradeReplyHandler(OnQryDealResponse),
				QryHoldResponseSlot = new Bribebex.Callbacks.InvestorPosition.InvestorPositionHandler(OnQryHoldResponse),
				QryBalanceResponseSlot = new App.Callbacks.TradingAccount.TradingAccountHandler(OnQryBalanceResponse),
				QryInvestorResponseSlot = new Bribebex.Callbacks.InvestorResponse.InvestorResponseHandler(OnQryInvestorResponse),
				QryTradingCodeResponseSlot = new global::OnTradingCode(OnQryTradingCodeResponse),
				QryMarginRateResponseSlot = new App.Callbacks.InstrumentMarginRate.InstrumentMarginRateHandler(OnQryMarginRateResponse),
				QryCommissionRateResponseSlot = new global::OnInstrumentCommissionRate(OnQryCommissionRateResponse),
				QryExchangeResponseSlot = new global::OnExchange(OnQryExchangeResponse),
				QryContractTypeResponseSlot = new global::OnProduct(OnQryContractTypeResponse),
				QryContractCodeResponseSlot = new Trading.Callbacks.Instrument.InstrumentResponseHandler(OnQryContractCodeResponse),
				QryDepthMarketDataResponseSlot = new Trading.Callbacks.DepthMarketData.DepthMarketDataResponseHandler(OnQryDepthMarketDataResponse),
				QrySettlementResponseSlot = new Bribebex.Callbacks.SettlementInfo.SettlementInfoHandler(OnQrySettlementResponse),
				QryBankInfoResponseSlot = new global::OnTransferBank(OnQryBankInfoResponse),
				QryPositionDetailResponseSlot = new Bribebex.Callbacks.InvestorPositionDetail.InvestorPositionDetailHandler(OnQryPositionDetailResponse),
				QryNoticeResponseSlot = new global::OnNotice(OnQryNoticeResponse),
				QrySettlementConfirmResponseSlot = new Trading.Callbacks.SettlementConfirm.SettlementConfirmHandler(OnQrySettlementConfirmResponse),
				QryCombinePositionDetailResponseSlot = new Trading.Callbacks.CombinePosition.CombinePositionDetailHandler(OnQryCombinePositionDetailResponse),
				QryCfmmcAccountKeyResponseSlot = new Bribebex.Callbacks.AccountKey.AccountKeyHandler(OnQryCfmmcAccountKeyResponse),
				QryEWarrantOffsetResponseSlot = new App.Callbacks.EWarrantOffset.EWarrantOffsetHandler(OnQryEWarrantOffsetResponse),
				QryProductGroupMarginResponseSlot = new Bribebex.Callbacks.InvestorProductGroupMargin.InvestorProductGroupMarginHandler(OnQryProductGroupMarginResponse),
				QryExchangeMarginRateResponseSlot = new global::OnExchangeMarginRate(OnQryExchangeMarginRateResponse),
				QryExchangeMarginRateAdjustResponseSlot = new App.Callbacks.ExchangeMarginRateAdjust.ExchangeMarginRateAdjustHandler(OnQryExchangeMarginRateAdjustResponse),
				QryExchangeRateResponseSlot = new Bribebex.Callbacks.ExchangeRate.ExchangeRateHandler(OnQryExchangeRateResponse),
				QrySecAgentAcIdMapResponseSlot = new global::OnSecAgentAcIdMap(OnQrySecAgentAcIdMapResponse),
				QryProductGroupResponseSlot = new Bribebex.Callbacks.ProductGroup.ProductGroupHandler(OnQryProductGroupResponse),
				QryOrderCommRateResponseSlot = new Bribebex.Callbacks.InstrumentOrderCommRate.InstrumentOrderCommRateHandler(OnQryOrderCommRateResponse),
				QryOptionTradeCostResponseSlot = new Trading.Callbacks.OptionCost.OptionCostResponseHandler(OnQryOptionTradeCostResponse),
				QryOptionCommRateResponseSlot = new global::OnOptionInstrCommRate(OnQryOptionCommRateResponse),
				QryExecOrderResponseSlot = new Bribebex.Callbacks.ExecOrderReply.ExecOrderReplyHandler(OnQryExecOrderResponse),
				QryForQuoteResponseSlot = new global::OnForQuote(OnQryForQuoteResponse),
				QryQuoteResponseSlot = new global::OnQuote(OnQryQuoteResponse),
				QryCombInstrumentGuardResponseSlot = new global::OnCombInstrumentGuard(OnQryCombInstrumentGuardResponse),
				QryCombActionResponseSlot = new global::OnCombAction(OnQryCombActionResponse),
				QryBankTransferResponseSlot = new Bribebex.Callbacks.TransferSerial.TransferSerialHandler(OnQryBankTransferResponse),
				QryAccountRegisterResponseSlot = new global::OnAccountRegister(OnQryAccountRegisterResponse),
				ErrorResponseSlot = new global::OnGenericResponse(OnErrorResponse),
				EntrustPushSlot = new global::OnOrderNotice(OnEntrustPush),
				DealPushSlot = new global::OnTrade(OnDealPush),
				CtpEntrustErrorSlot = new global::OnInputOrder(OnCtpEntrustError),
				CtpCancelErrorSlot = new global::OnOrderAction(OnCtpCancelError),
				InstrumentStatusSlot = new Bribebex.Callbacks.InstrumentStatus.InstrumentStatusHandler(OnInstrumentStatus),
				TradingNoticeSlot = new Bribebex.Callbacks.TradingNotice.TradingNoticeHandler(OnTradingNotice),
				ErrorConditionalOrderSlot = new Bribebex.Callbacks.ErrorConditionalOrder.ErrorConditionalOrderHandler(OnErrorConditionalOrder),
				ExecOrderReturnSlot = new Bribebex.Callbacks.ExecOrder.ExecOrderHandler(OnExecOrderReturn),
				ExecOrderInsertErrorSlot = new global::OnInputExecOrder(OnExecOrderInsertError),
				ExecOrderActionErrorSlot = new global::OnExecOrderAction(OnExecOrderActionError),
				ForQuoteInsertErrorSlot = new Bribebex.Callbacks.InputQuote.InputQuoteHandler(OnForQuoteInsertError),
				QuoteReturnSlot = new Trading.Callbacks.QuoteSingle.QuoteHandler(OnQuoteReturn),
				QuoteInsertErrorSlot = new Trading.Callbacks.QuoteConfirm.QuoteConfirmHandler(OnQuoteInsertError),
				QuoteActionErrorSlot = new global::OnQuoteAction(OnQuoteActionError),
				ForQuoteReturnSlot = new Bribebex.Callbacks.ForQuote.ForQuoteHandler(OnForQuoteReturn),
				CfmmcTradingAccountTokenSlot = new Bribebex.Callbacks.AccountToken.AccountTokenHandler(OnCfmmcTradingAccountToken),
				CombActionReturnSlot = new global::OnCombActionNotice(OnCombActionReturn),
				CombActionInsertErrorSlot = new Bribebex.Callbacks.InputCombAction.InputCombActionHandler(OnCombActionInsertError),
				QryContractBankResponseSlot = new App.Callbacks.ContractBank.ContractBankHandler(OnQryContractBankResponse),
				QryParkedOrderResponseSlot = new global::OnParkedOrder(OnQryParkedOrderResponse),
				QryParkedOrderActionResponseSlot = new global::OnParkedOrderActionReceived(OnQryParkedOrderActionResponse),
				QryTradingNoticeResponseSlot = new global::OnTradingNotice(OnQryTradingNoticeResponse),
				QryBrokerTradingParamsResponseSlot = new global::OnBrokerTradingParams(OnQryBrokerTradingParamsResponse),
				QryBrokerTradingAlgosResponseSlot = new Bribebex.Callbacks.BrokerTradingAlgos.BrokerTradingAlgosHandler(OnQryBrokerTradingAlgosResponse),
				QryCfmmcTokenResponseSlot = new global::OnQueryCFMMCTradingAccountToken(OnQryCfmmcTokenResponse),
				FromBankToFutureByBankSlot = new App.Callbacks.BankTransfer.BankToFutureHandler(OnFromBankToFutureByBank),
				FromFutureToBankByBankSlot = new Bribebex.Callbacks.RspTransfer.RspTransferHandler(OnFromFutureToBankByBank),
				RepealFromBankToFutureByBankSlot = new Bribebex.Callbacks.RepealNotice.RepealNoticeHandler(OnRepealFromBankToFutureByBank),
				RepealFromFutureToBankByBankSlot = new Bribebex.Callbacks.RepealResponse.RepealResponseHandler(OnRepealFromFutureToBankByBank),
				FromBankToFutureByFutureSlot = new Trading.Callbacks.TransferResult.TransferResultHandler(OnFromBankToFutureByFuture),
				FromFutureToBankByFutureSlot = new Bribebex.Callbacks.TransferResponse.TransferResponseHandler(OnFromFutureToBankByFuture),
				RepealFromBankToFutureByFutureManualSlot = new global::OnRepealAcknowledge(OnRepealFromBankToFutureByFutureManual),
				RepealFromFutureToBankByFutureManualSlot = new App.Callbacks.RepealResponse.RepealResponseHandler(OnRepealFromFutureToBankByFutureManual),
				QueryBankBalanceByFutureSlot = new global::OnNotifyQueryAccount(OnQueryBankBalanceByFuture),
				BankToFutureErrorSlot = new Bribebex.Callbacks.ReqTransferError.ReqTransferErrorHandler(OnBankToFutureError),
				FutureToBankErrorSlot = new global::OnTransferRequest(OnFutureToBankError),
				RepealBankToFutureErrorSlot = new Trading.Callbacks.ReqRepeal.RepealResponseHandler(OnRepealBankToFutureError),
				RepealFutureToBankErrorSlot = new global::OnRepealRequest(OnRepealFutureToBankError),
				QueryBankBalanceErrorSlot = new Bribebex.Callbacks.QueryAccount.QueryAccountHandler(OnQueryBankBalanceError),
				RepealFromBankToFutureByFutureSlot = new global::OnRepealNotice(OnRepealFromBankToFutureByFuture),
				RepealFromFutureToBankByFutureSlot = new global::OnRepealStatus(OnRepealFromFutureToBankByFuture),
				BankSecuTransferResponseSlot = new Bribebex.Callbacks.ReqTransfer.ReqTransferHandler(OnBankSecuTransferResponse),
				BankSecuTransferAltResponseSlot = new Trading.Callbacks.Transfer.TransferResponseHandler(OnBankSecuTransferAltResponse),
				QryBankBalanceResponseSlot = new Trading.Callbacks.QueryAccount.QueryAccountHandler(OnQryBankBalanceResponse),
				OpenAccountByBankSlot = new Bribebex.Callbacks.OpenAccount.OpenAccountHandler(OnOpenAccountByBank),
				CancelAccountByBankSlot = new Bribebex.Callbacks.CancelAccount.CancelAccountHandler(OnCancelAccountByBank),
				ChangeAccountByBankSlot = new global::OnChangeAccount(OnChangeAccountByBank)
			};
			// Started last, after Callbacks is set, so the pacing loop exists before any
			// SendRequest call can queue into it.
			StartQueryThrottle();
		}

		/// <summary>
		/// Registers a request under a fresh numeric id, which the response callbacks look up by
		/// requestId. The entry stays in tempPacket until RemoveRequest is called with the same id.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ResponseWaitHandle NewRequest()
		{
			// The id is taken before the table lock, so two threads may insert in a different
			// order than their ids were issued. That is harmless, because every lookup is by key.
			int requestId = NextRequestId();
			// The handle carries its id. A callback finds this handle only if the requestId it
			// receives equals that value.
			ResponseWaitHandle request = new ResponseWaitHandle(requestId);
			// Hashtable.Add throws ArgumentException on a duplicate key. Counter ids repeat only
			// after the counter has wrapped through every int value.
			lock (lockTempPacket)
			{
				// Hashtable keys compare by value, so the boxed int here matches the boxed
				// requestId passed to FindRequest later.
				tempPacket.Add(requestId, request);
			}
			// Nothing in the callbacks deletes this entry. It stays findable, and keeps its handle
			// alive, until RemoveRequest is called with the same int.
			return request;
		}

		/// <summary>
		/// Registers a new request and then blocks the calling thread until the throttle grants it
		/// a slot. The request is already in tempPacket while the caller waits, so a callback that
		/// carries its id is matched even if it arrives early. The caller should send the actual
		/// query only after this returns, so sends stay at least 1200 ms apart.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ResponseWaitHandle SendRequest()
		{
			// Sets the priority of whichever thread calls, and that setting stays on the thread
			// after this method returns.
			Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
			// Registering first means the handle can already be found while the caller sits in the
			// throttle queue.
			ResponseWaitHandle packet = NewRequest();
			// A separate event per call means each waiter is released exactly once, by the single
			// Set the throttle issues for its queue entry.
			using (AutoResetEvent item = new AutoResetEvent(initialState: false))
			{
				// Queued behind any earlier callers. The throttle task takes events in this order
				// and sets one at a time.
				queueQuery.Add(item);
				// WaitOne has no timeout, so this call returns only after the throttle task sets
				// this particular event.
				item.WaitOne();
			}
			// The returned handle has not been set yet. That happens later, in the callback that
			// carries its id or its order key.
			return packet;
		}

		/// <summary>
		/// Registers a request under a caller-chosen key instead of a counter id. This is for waits
		/// that no requestId answers, such as the one RaiseDisconnected releases. Hashtable.Add
		/// throws if the key is already present, so each key must be removed before it is reused.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ResponseWaitHandle CreateDetachedRequest(object k)
		{
			// This handle gets no counter id, and RequestCounter is left unchanged. It can be
			// found by FindRequest only under the key passed here.
			ResponseWaitHandle request = new ResponseWaitHandle();
			lock (lockTempPacket)
			{
				tempPacket.Add(k, request);
			}
			return request;
		}

		/// <summary>
		/// The only way entries leave tempPacket. Callbacks look requests up but never remove them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveRequest(object k)
		{
			lock (lockTempPacket)
			{
				// Hashtable.Remove does nothing when the key is absent, so removing the same key
				// twice, or a key never added, has no effect.
				tempPacket.Remove(k);
			}
		}

		/// <summary>
		/// Returns null when nothing is registered under k. Every callback then does nothing, so a
		/// reply for an id already removed is dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ResponseWaitHandle FindRequest(object k)
		{
			ResponseWaitHandle request = null;
			lock (lockTempPacket)
			{
				// ContainsKey and the indexer run inside one lock hold, so the entry cannot be
				// removed between the check and the read.
				if (tempPacket.ContainsKey(k))
				{
					// Every Add in this class stores a ResponseWaitHandle, so this cast holds for
					// any entry found here.
					request = (ResponseWaitHandle)tempPacket[k];
				}
			}
			return request;
		}

		/// <summary>
		/// Matches an order push or error to its waiting request by order reference, front id and
		/// session id. The pending flag tells the two kinds apart: the order request waits with
		/// isDeal false, and the matching cancel or fill request waits with isDeal true. This is a
		/// linear scan under the lock, and the first match wins. An empty order reference, or one
		/// equal to the FieldNames entry, never matches anything.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ResponseWaitHandle FindOrderRequest(string orderRef, int frontId, int sessionId, bool isDeal = false)
		{
			// This check runs before the lock is taken, so an empty or excluded reference costs no
			// scan of the table.
			if (string.IsNullOrEmpty(orderRef) || orderRef == FieldNames.Get(1784))
			{
				return null;
			}
			ResponseWaitHandle result = null;
			lock (lockTempPacket)
			{
				// Hashtable enumeration order is not defined. When several entries match, which
				// one is reached first is not fixed.
				foreach (ResponseWaitHandle value in tempPacket.Values)
				{
					// Every entry is compared on the same four getters, whether NewRequest or
					// CreateDetachedRequest created it, and all four must be equal.
					if (value.GetLabel() == orderRef && value.GetResultCode() == frontId && value.GetSequence() == sessionId && value.GetIsPending() == isDeal)
					{
						result = value;
						break;
					}
				}
			}
			// Null means no entry matched. Each caller then skips the wake-up step.
			return result;
		}

		/// <summary>
		/// Wakes any caller waiting under the detached FieldNames key, so that caller does not stay
		/// blocked once the front is gone. Disconnected is then raised.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void RaiseDisconnected()
		{
			// With no waiter under this key, FindRequest returns null and only the event is
			// raised.
			ResponseWaitHandle packet = FindRequest(FieldNames.Get(5180));
			packet?.Set();
			// The waiter is set before subscribers run, so a released caller may resume before or
			// during the Disconnected handlers.
			Disconnected?.Invoke();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnFrontConnected(int reason)
		{
			// The reason code is dropped, so subscribers learn only that a connection happened.
			Connected?.Invoke();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnHeartBeatWarning(int timeLapse)
		{
		}

		/// <summary>
		/// Single-reply callback: there is no pData mapping. The waiter is woken whether or not an
		/// error was recorded, so the caller must check the reply for an error.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnEntrustResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				// Each single-reply handler here treats a non-zero NoticeSequence as failure and
				// zero as success.
				NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
				if (info.NoticeSequence != 0)
				{
					// Only the text is stored here. OnLoginResponse is the handler that also keeps
					// the numeric code.
					request.GetResponse().SetError(info.NoticeContent);
				}
				request.Set();
			}
		}

		/// <summary>
		/// On success this copies the session values from the login record into the reply. On
		/// failure it stores both the error code and the text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnLoginResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
				if (info.NoticeSequence != 0)
				{
					// The two-argument SetError keeps the numeric code alongside the text, so a
					// login failure can be told apart by its code.
					request.GetResponse().SetError(info.NoticeSequence, info.NoticeContent);
				}
				else
				{
					// The login record is read only on success. On failure, pData is not touched
					// at all.
					OrderDetailRecord2 loginField = MarshalHelper.PtrToStructure<OrderDetailRecord2>(pData);
					// The cast assumes the request was created with a Reply<FutuLoginResponse>.
					// Any other reply type throws InvalidCastException here, before Set is
					// reached.
					Reply<FutuLoginResponse> reply = (Reply<FutuLoginResponse>)request.GetResponse();
					// int.Parse throws if this field is empty or not numeric, and the waiter is
					// then never set.
					reply.Response.InitDate = int.Parse(loginField.BrokerId);
					// The reply fields take the record members exactly as paired on these lines.
					// The names on the two sides differ, so keep these pairings when either type
					// changes.
					reply.Response.BrokerId = loginField.InstrumentId;
					reply.Response.UserId = loginField.OrderRef;
					reply.Response.FrontId = loginField.OrderPrice;
					reply.Response.SessionId = loginField.OrderVolume;
					reply.Response.MaxOrderRef = loginField.OrderStatus;
				}
				// Set is reached on both branches, after the error or the session values have been
				// written.
				request.Set();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnLogoutResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnModifyPwdResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
				if (info.NoticeSequence != 0)
				{
					// A failure stores only the text, not the code, unlike the login handler.
					request.GetResponse().SetError(info.NoticeContent);
				}
				else
				{
					// The record is read only on success, as in the login handler.
					CredentialRecord passwordField = MarshalHelper.PtrToStructure<CredentialRecord>(pData);
					Reply<ModifyPwdResponse> reply = (Reply<ModifyPwdResponse>)request.GetResponse();
					// Four fields are copied in the pairings shown, and the member names on each
					// side do not correspond. Keep the pairings, not the names, when either type
					// changes.
					reply.Response.BrokerId = passwordField.UserId;
					reply.Response.UserId = passwordField.Password;
					reply.Response.OldPassword = passwordField.ClientName;
					reply.Response.NewPassword = passwordField.ClientAddress;
				}
				// Set runs after the reply is written on success, or after the error text is
				// stored on failure.
				request.Set();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnTradingAccountPasswordUpdateResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCancelResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			// Wakes only the waiter registered under requestId. Waits matched by order reference
			// are completed separately, by OnEntrustPush or OnCtpCancelError.
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
				if (info.NoticeSequence != 0)
				{
					// The reply carries only the error text. Nothing from pData is mapped on
					// success.
					request.GetResponse().SetError(info.NoticeContent);
				}
				request.Set();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnParkedOrderResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnParkedOrderActionResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnOrderResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			// Same flow as OnCancelResponse: the requestId waiter is woken, with an error recorded
			// only when NoticeSequence is non-zero. Order status fields are written only by
			// OnEntrustPush.
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
				if (info.NoticeSequence != 0)
				{
					request.GetResponse().SetError(info.NoticeContent);
				}
				request.Set();
			}
		}

		/// <summary>
		/// Pattern shared by the multi-row query callbacks below. A non-zero error code fails the
		/// whole request at once. A null pData means the query returned no rows, so the waiter is
		/// woken with an empty Result. Otherwise each row is appended, and the waiter is set only
		/// on the row marked isLast, so the caller sees the complete list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnMaxOrderAmountResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				// A null pRspInfo counts as success, and the row is then read.
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						// An error completes the request at once, even when more rows are due.
						// Rows already collected stay in Result.
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				// With no data and no error, the waiter is set with Result as it stands.
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				OrderKeyRecord volumeField = MarshalHelper.PtrToStructure<OrderKeyRecord>(pData);
				// The reply object lives on the handle, so every row for this requestId appends to
				// the same Result list.
				Reply<FutuQryMaxOrderAmountResponse> reply = (Reply<FutuQryMaxOrderAmountResponse>)request.GetResponse();
				FutuQryMaxOrderAmountResponse item = new FutuQryMaxOrderAmountResponse
				{
					ContractCode = volumeField.InstrumentId,
					EntrustBS = volumeField.OrderPriceType,
					FuturesDirection = volumeField.Side,
					HedgeType = volumeField.OffsetFlag,
					MaxAmount = volumeField.Quantity
				};
				// Rows are appended in arrival order, unlike the order and deal queries.
				reply.Result.Add(item);
				// Until a row marked isLast arrives, the caller stays blocked.
				if (isLast)
				{
					request.Set();
				}
			}
		}

		/// <summary>
		/// Acknowledgement only: no payload is read, and the waiter is woken on success or error.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnGenericReply(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				// A null pRspInfo is treated as success here. OnEntrustResponse, by contrast,
				// always reads it.
				if (pRspInfo != IntPtr.Zero)
				{
					NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				// pData is never read, so on success the reply holds no result, only the absence
				// of an error.
				request.Set();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRemoveParkedOrderResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRemoveParkedOrderActionResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnExecOrderInsertResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnExecOrderActionResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnForQuoteInsertResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQuoteInsertResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQuoteActionResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCombActionInsertResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		/// <summary>
		/// Rows are inserted at the front, so Result ends in reverse arrival order. For example,
		/// rows A, B, C give the list C, B, A.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryEntrustResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				// The order record type and field pairings here are the same as in OnEntrustPush,
				// so a query row and a pushed order fill FutuQryEntrustResponse the same way.
				InstrumentRecord2 orderField = MarshalHelper.PtrToStructure<InstrumentRecord2>(pData);
				Reply<FutuQryEntrustResponse> reply = (Reply<FutuQryEntrustResponse>)request.GetResponse();
				// HedgeType and FuturesDirection take element [0] of their source members. An
				// empty member throws IndexOutOfRangeException before the row is stored.
				FutuQryEntrustResponse item = new FutuQryEntrustResponse
				{
					ExchangeType = orderField.MaxMarketVolume,
					ContractCode = orderField.InstrumentName,
					EntrustNo = orderField.ComboRemark,
					HedgeType = orderField.ShortMarginRatio[0],
					EntrustBS = orderField.IsTrading,
					FuturesDirection = orderField.LongMarginRatio[0],
					EntrustAmount = orderField.VolumeMultiple,
					EntrustPrice = orderField.StrikePrice,
					EntrustStatus = orderField.IsCfmmFlag,
					EntrustSubmitStatus = orderField.IsUseCombo,
					BusinessAmount = orderField.OpenVolume,
					EntrustTime = orderField.Reserved2,
					FrontId = orderField.Reserved10,
					SessionId = orderField.Reserved11,
					OrderRef = orderField.ExchangeId,
					CancleInfo = orderField.Reserved13
				};
				reply.Result.Insert(0, item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryDealResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				// Same record type and field pairings as OnDealPush, apart from EntrustStatus,
				// which only the push sets.
				Trading.Records.Settlement.SettlementRecord tradeField = MarshalHelper.PtrToStructure<Trading.Records.Settlement.SettlementRecord>(pData);
				Reply<FutuQryDealResponse> reply = (Reply<FutuQryDealResponse>)request.GetResponse();
				// BusinessTime removes every occurrence of the FieldNames text from ConfirmDay,
				// then passes the rest to ObjectHelper.CastTo with 0 as the second argument. A
				// null ConfirmDay throws NullReferenceException at Replace.
				FutuQryDealResponse item = new FutuQryDealResponse
				{
					ExchangeType = tradeField.InstrumentCode,
					ContractCode = tradeField.AccountName,
					BusinessId = tradeField.InstrumentName,
					HedgeType = tradeField.PositionDate,
					EntrustBS = tradeField.HedgeFlag,
					FuturesDirection = tradeField.PosiDirection,
					BusinessPrice = tradeField.Price,
					BusinessAmount = tradeField.Volume,
					EntrustNo = tradeField.OrderRef,
					BusinessTime = ObjectHelper.CastTo<int>(tradeField.ConfirmDay.Replace(FieldNames.Get(88), string.Empty), 0)
				};
				// Inserted at the front, as in OnQryEntrustResponse, so the deal list also ends in
				// reverse arrival order.
				reply.Result.Insert(0, item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		/// <summary>
		/// Builds the position list. Rows whose contract code contains the FieldNames text, or
		/// whose total quantity is not positive, are skipped, but isLast still completes the
		/// request. For example, a total of 10 with 4 held today gives an old quantity of 6.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryHoldResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				App.Records.MarginRate.MarginRateRecord2 positionField = MarshalHelper.PtrToStructure<App.Records.MarginRate.MarginRateRecord2>(pData);
				if (!positionField.InstrumentId.Contains(FieldNames.Get(5198)) && positionField.PriorityLevel > 0)
				{
					// The reply is fetched only for kept rows. A skipped row leaves Result
					// unchanged.
					Reply<FutuQryHoldResponse> reply = (Reply<FutuQryHoldResponse>)request.GetResponse();
					// OldHoldAmount is derived, not read. If today's quantity exceeds the total,
					// it goes negative, for example a total of 3 with 5 held today gives -2.
					FutuQryHoldResponse item = new FutuQryHoldResponse
					{
						ContractCode = positionField.InstrumentId,
						EntrustBS = positionField.MarginRateType,
						HoldAmount = positionField.PriorityLevel,
						OpenPrice = positionField.UpperLimitPrice,
						PositionPrice = positionField.ExchangeLongRatio,
						Margin = positionField.ClosingFeeRatio,
						HoldProfit = positionField.ContractMultiplier,
						TodayHoldAmount = positionField.VolumeMultiple,
						OldHoldAmount = positionField.PriorityLevel - positionField.VolumeMultiple,
						HedgeType = positionField.CalculateMode
					};
					// The available quantity is derived only for type '2' and type '3'. Any other
					// type keeps the default EnableAmount.
					if (positionField.MarginRateType == '2')
					{
						// For example, type '2' with a total of 10 and DecimalPlaces 3 gives an
						// EnableAmount of 7.
						item.EnableAmount = positionField.PriorityLevel - positionField.DecimalPlaces;
					}
					else if (positionField.MarginRateType == '3')
					{
						// For example, type '3' with a total of 10 and RoundingMode 4 gives an
						// EnableAmount of 6.
						item.EnableAmount = positionField.PriorityLevel - positionField.RoundingMode;
					}
					// A row holding both today and old quantity is added as is, without merging.
					// The available quantity goes to today first. For example, an available 7 with
					// 4 held today gives a today available of 4 and an old available of 3.
					if (item.TodayHoldAmount > 0 && item.OldHoldAmount > 0)
					{
						item.TodayEnableAmount = Math.Min(item.EnableAmount, item.TodayHoldAmount);
						item.OldEnableAmount = item.EnableAmount - item.TodayEnableAmount;
						// Such a row is always appended, even when an entry with the same key
						// exists. A later single-side row can still merge into it through Find.
						reply.Result.Add(item);
					}
					else
					{
						if (item.TodayHoldAmount > 0 && item.OldHoldAmount == 0)
						{
							// A today-only row puts all of its available quantity on today. For
							// example, 5 available gives a today available of 5.
							item.TodayEnableAmount = item.EnableAmount;
						}
						else
						{
							// Every other case lands here, including a today quantity of 0 and a
							// negative old quantity, such as a total of 3 with 5 held today.
							item.OldEnableAmount = item.EnableAmount;
						}
						// A row with only today or only old quantity is merged into an existing
						// entry with the same contract, hedge type and direction. Every numeric
						// field, prices included, is added together.
						FutuQryHoldResponse existing = reply.Result.Find((FutuQryHoldResponse x) => x.ContractCode == item.ContractCode && x.HedgeType == item.HedgeType && x.EntrustBS == item.EntrustBS);
						if (existing == null)
						{
							reply.Result.Add(item);
						}
						else
						{
							// For example, a today-only entry with HoldAmount 4 and
							// TodayEnableAmount 4 that absorbs an old-only row with HoldAmount 6
							// and OldEnableAmount 5 ends with 10, 4 and 5.
							existing.HoldAmount += item.HoldAmount;
							existing.EnableAmount += item.EnableAmount;
							existing.HoldProfit += item.HoldProfit;
							existing.Margin += item.Margin;
							// Prices are summed like quantities. Two rows with OpenPrice 3500 and
							// 3600 leave 7100 in the merged entry.
							existing.OpenPrice += item.OpenPrice;
							existing.PositionPrice += item.PositionPrice;
							existing.TodayHoldAmount += item.TodayHoldAmount;
							existing.TodayEnableAmount += item.TodayEnableAmount;
							existing.OldHoldAmount += item.OldHoldAmount;
							existing.OldEnableAmount += item.OldEnableAmount;
						}
					}
				}
				if (isLast)
				{
					request.Set();
				}
			}
		}

		/// <summary>
		/// One balance item is produced per row. No currency grouping is done here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryBalanceResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				// Every row is kept. There is no filter here, unlike OnQryHoldResponse.
				Bribebex.Models.MarginRateRecord.MarginRateRecord2 accountField = MarshalHelper.PtrToStructure<Bribebex.Models.MarginRateRecord.MarginRateRecord2>(pData);
				Reply<FutuQryBalanceResponse> reply = (Reply<FutuQryBalanceResponse>)request.GetResponse();
				// Eight fields are copied in the pairings shown, and the record member names do
				// not match the reply names. Keep these pairings when either type changes.
				FutuQryBalanceResponse item = new FutuQryBalanceResponse
				{
					MoneyType = accountField.Currency,
					TotalBalance = accountField.ClearingFee,
					HoldBanlance = accountField.CloseFeeRatioByMoney,
					FundIn = accountField.TodayCloseFeeRatio,
					FundOut = accountField.CloseTodayFeeRatio,
					HoldProfit = accountField.ExchangeFee,
					DropProfit = accountField.ExchangeMargin,
					TotalAsset = accountField.RiskLevel
				};
				// Appended in arrival order, one item per row.
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryInvestorResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryTradingCodeResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryMarginRateResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			// Multi-row query in the same pattern as OnMaxOrderAmountResponse. Each row is
			// appended in arrival order, and the caller is woken on an error, on a null pData, or
			// on the row marked isLast.
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				CommissionRateRecord marginRateField = MarshalHelper.PtrToStructure<CommissionRateRecord>(pData);
				Reply<FutuQryMarginRateResponse> reply = (Reply<FutuQryMarginRateResponse>)request.GetResponse();
				// The ratio fields come from the record members shown, one to one. No value is
				// computed.
				FutuQryMarginRateResponse item = new FutuQryMarginRateResponse
				{
					ContractCode = marginRateField.InstrumentId,
					HedgeFlag = marginRateField.HedgeFlag,
					LongMarginRatio = marginRateField.OpenRatio,
					LongMarginFare = marginRateField.CloseRatio,
					ShortMarginRatio = marginRateField.CloseTodayRatio,
					ShortMarginFare = marginRateField.CloseTodayRatioByVolume
				};
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryCommissionRateResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryExchangeResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryContractTypeResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			// Multi-row query in the same pattern, with one FutuQryContractTypeResponse per row,
			// appended in arrival order.
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				Trading.Records.Quote.QuoteRecord productField = MarshalHelper.PtrToStructure<Trading.Records.Quote.QuoteRecord>(pData);
				Reply<FutuQryContractTypeResponse> reply = (Reply<FutuQryContractTypeResponse>)request.GetResponse();
				// Multiplier and PriceTick are copied as they are, with no conversion.
				FutuQryContractTypeResponse item = new FutuQryContractTypeResponse
				{
					ContractType = productField.QuoteText1,
					ContractTypeName = productField.QuoteText2,
					ExchangeType = productField.QuoteText3,
					Multiplier = productField.QuoteVolume,
					PriceTick = productField.QuotePrice,
					MoneyType = productField.QuoteCode
				};
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryContractCodeResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			// Multi-row query in the same pattern, with one item per instrument row in arrival
			// order.
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				App.Records.Contract.ContractRecord instrumentField = MarshalHelper.PtrToStructure<App.Records.Contract.ContractRecord>(pData);
				Reply<FutuQryContractCodeResponse> reply = (Reply<FutuQryContractCodeResponse>)request.GetResponse();
				// Sixteen fields are copied one to one as paired here, and none is derived. Follow
				// these lines rather than the member names when mapping a field.
				FutuQryContractCodeResponse item = new FutuQryContractCodeResponse
				{
					ContractCode = instrumentField.ContractName,
					ContractCodeName = instrumentField.ProductName,
					ContractType = instrumentField.UnderlyingCode,
					ExchangeType = instrumentField.ContractCode,
					ProductClass = instrumentField.ProductClass,
					DeliverYear = instrumentField.DeliveryYear,
					DeliverMonth = instrumentField.MinMarketOrderVolume,
					Multiplier = instrumentField.ContractLifeDays,
					PriceTick = instrumentField.StrikePrice,
					OpenDate = instrumentField.ExpiryDate,
					ExpireDate = instrumentField.StartDate,
					OptionsType = instrumentField.IsPositionAllowed,
					StrikePrice = instrumentField.ReferencePrice,
					UnderlyingContractCode = instrumentField.RelatedContractCode,
					LongMarginRatio = instrumentField.BasePrice,
					ShortMarginRatio = instrumentField.UnderlyingMultiple
				};
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryDepthMarketDataResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		/// <summary>
		/// Settlement text may arrive in several rows. Each row is appended to a single response,
		/// so the full text is only present after isLast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQrySettlementResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				// Rows go into the single Response through AddContent, not into Result, so the
				// caller reads one accumulated response.
				TradeRecord2 settlementField = MarshalHelper.PtrToStructure<TradeRecord2>(pData);
				((Reply<FutuQrySettlementResponse>)request.GetResponse()).Response.AddContent(settlementField.Content);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryBankInfoResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			// Same multi-row pattern. Each row becomes one bank entry holding only a name and a
			// number.
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				ShortCodeRecord2 bankField = MarshalHelper.PtrToStructure<ShortCodeRecord2>(pData);
				Reply<BankInfoQryResponse> reply = (Reply<BankInfoQryResponse>)request.GetResponse();
				BankInfoQryResponse item = new BankInfoQryResponse
				{
					BankName = bankField.Remark,
					BankNo = bankField.FirstCode
				};
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryPositionDetailResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryNoticeResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		/// <summary>
		/// Unlike the other queries, a null pData here is reported as an error, the FieldNames
		/// message, because it means no confirmation exists. Only one row is read, and the waiter
		/// is set without waiting for isLast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQrySettlementConfirmResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					// This error text comes from FieldNames, not from the native side, because no
					// pRspInfo error was reported for this case.
					request.GetResponse().SetError(FieldNames.Get(5204));
					request.Set();
					return;
				}
				// The two confirmation fields are copied from the record members as paired below.
				ContractRecord confirmField = MarshalHelper.PtrToStructure<ContractRecord>(pData);
				Reply<FutuQrySettlementConfirmResponse> reply = (Reply<FutuQrySettlementConfirmResponse>)request.GetResponse();
				reply.Response.ConfirmDate = confirmField.ExchangeId;
				reply.Response.ConfirmTime = confirmField.MarketCode;
				// Set runs whatever isLast is, so the caller is released after this one row.
				request.Set();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryCombinePositionDetailResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryCfmmcAccountKeyResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryEWarrantOffsetResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryProductGroupMarginResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryExchangeMarginRateResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryExchangeMarginRateAdjustResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryExchangeRateResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQrySecAgentAcIdMapResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryProductGroupResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryOrderCommRateResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryOptionTradeCostResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryOptionCommRateResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryExecOrderResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryForQuoteResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryQuoteResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryCombInstrumentGuardResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryCombActionResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryBankTransferResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			// Same multi-row pattern, with one BankTransferQryResponse per row in arrival order.
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				Trading.Records.Account.AccountRecord transferField = MarshalHelper.PtrToStructure<Trading.Records.Account.AccountRecord>(pData);
				Reply<BankTransferQryResponse> reply = (Reply<BankTransferQryResponse>)request.GetResponse();
				// EntrustTime uses int.Parse, which throws FormatException for empty or
				// non-numeric text and ArgumentNullException for null. The row is then not added
				// and the waiter is not set. CancelInfo turns the count into text, so 3 becomes
				// the string 3.
				BankTransferQryResponse item = new BankTransferQryResponse
				{
					EntrustTime = int.Parse(transferField.AccountText4),
					EntrustNo = transferField.AccountText1,
					TransName = transferField.AccountCode,
					OccurBalance = transferField.AccountAmount,
					CancelInfo = transferField.AccountCount.ToString(),
					BankErrorInfo = transferField.AccountDetail
				};
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryAccountRegisterResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		/// <summary>
		/// Generic error callback. It fails whichever request owns requestId, whatever kind of
		/// request that is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnErrorResponse(IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				// NoticeSequence is not checked. Any call here fails the request, even one
				// carrying a zero code.
				NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
				request.GetResponse().SetError(info.NoticeContent);
				// Set follows the error, so the woken caller always finds it recorded.
				request.Set();
			}
		}

		/// <summary>
		/// Order-status push. This completes both the order request and any cancel or fill request
		/// waiting on the same reference, front and session. EntrustReturn is then raised for every
		/// push, including pushes that match no waiting request.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnEntrustPush(IntPtr pData)
		{
			// A null pData is ignored completely, and no event is raised.
			if (pData != IntPtr.Zero)
			{
				InstrumentRecord2 orderField = MarshalHelper.PtrToStructure<InstrumentRecord2>(pData);
				FutuQryEntrustResponse futuQryEntrustResponse = new FutuQryEntrustResponse
				{
					ExchangeType = orderField.MaxMarketVolume,
					ContractCode = orderField.InstrumentName,
					EntrustNo = orderField.ComboRemark,
					HedgeType = orderField.ShortMarginRatio[0],
					EntrustBS = orderField.IsTrading,
					FuturesDirection = orderField.LongMarginRatio[0],
					EntrustAmount = orderField.VolumeMultiple,
					EntrustPrice = orderField.StrikePrice,
					EntrustStatus = orderField.IsCfmmFlag,
					EntrustSubmitStatus = orderField.IsUseCombo,
					EntrustTime = orderField.Reserved2,
					BusinessAmount = orderField.OpenVolume,
					FrontId = orderField.Reserved10,
					SessionId = orderField.Reserved11,
					OrderRef = orderField.ExchangeId,
					CancleInfo = orderField.Reserved13
				};
				// The match key comes from the pushed record, that is, OrderRef, FrontId and
				// SessionId as mapped above.
				ResponseWaitHandle request = FindOrderRequest(futuQryEntrustResponse.OrderRef, futuQryEntrustResponse.FrontId, futuQryEntrustResponse.SessionId);
				if (request != null)
				{
					// The reply fields are filled before Set, so the woken waiter never sees a
					// half-filled response.
					Reply<FutuEntrustResponse> reply = (Reply<FutuEntrustResponse>)request.GetResponse();
					// Only these four fields reach the waiting reply. The full push goes out
					// through EntrustReturn.
					reply.Response.OrderRef = futuQryEntrustResponse.OrderRef;
					reply.Response.EntrustStatus = futuQryEntrustResponse.EntrustStatus;
					reply.Response.EntrustSubmitStatus = futuQryEntrustResponse.EntrustSubmitStatus;
					reply.Response.CancleInfo = futuQryEntrustResponse.CancleInfo;
					request.Set();
				}
				// Same key, with the flag set to true. One push can complete both waits.
				ResponseWaitHandle dealRequest = FindOrderRequest(futuQryEntrustResponse.OrderRef, futuQryEntrustResponse.FrontId, futuQryEntrustResponse.SessionId, isDeal: true);
				if (dealRequest != null)
				{
					// This waiter is only set, and its reply is not written here.
					dealRequest.Set();
				}
				// Raised last, after both waiters are set, so subscribers run after the blocked
				// callers have been released.
				this.EntrustReturn?.Invoke(futuQryEntrustResponse);
			}
		}

		/// <summary>
		/// Fill push. It is only forwarded to DealReturn and completes no request. EntrustStatus is
		/// fixed to '0' here because the trade record carries no order status.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnDealPush(IntPtr pData)
		{
			if (pData != IntPtr.Zero)
			{
				// Record type, field pairings and the BusinessTime conversion are the same as in
				// OnQryDealResponse.
				Trading.Records.Settlement.SettlementRecord tradeField = MarshalHelper.PtrToStructure<Trading.Records.Settlement.SettlementRecord>(pData);
				FutuQryDealResponse arg = new FutuQryDealResponse
				{
					ExchangeType = tradeField.InstrumentCode,
					ContractCode = tradeField.AccountName,
					BusinessId = tradeField.InstrumentName,
					HedgeType = tradeField.PositionDate,
					EntrustBS = tradeField.HedgeFlag,
					FuturesDirection = tradeField.PosiDirection,
					BusinessPrice = tradeField.Price,
					BusinessAmount = tradeField.Volume,
					EntrustNo = tradeField.OrderRef,
					EntrustStatus = '0',
					BusinessTime = ObjectHelper.CastTo<int>(tradeField.ConfirmDay.Replace(FieldNames.Get(88), string.Empty), 0)
				};
				// Only the event carries the fill. tempPacket is not consulted.
				this.DealReturn?.Invoke(arg);
			}
		}

		/// <summary>
		/// Order-insert rejection. The lookup passes front and session 0 with the pending flag
		/// false, so it only finds an order request registered with those values. The rejection
		/// text is stored as the reply's error before the waiter is woken.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCtpEntrustError(IntPtr pData, IntPtr pRspInfo)
		{
			// Both pointers must be non-null. Otherwise the rejection is dropped and no waiter is
			// woken.
			if (pData != IntPtr.Zero && pRspInfo != IntPtr.Zero)
			{
				InputOrderField inputOrderField = MarshalHelper.PtrToStructure<InputOrderField>(pData);
				// FuturesDirection takes element [0] of CombOffsetFlag, so an empty member throws
				// IndexOutOfRangeException here.
				CTPEntrustErrorReturn entrustError = new CTPEntrustErrorReturn
				{
					OrderRef = inputOrderField.OrderRef,
					ContractCode = inputOrderField.InstrumentID,
					EntrustBS = inputOrderField.Direction,
					FuturesDirection = inputOrderField.CombOffsetFlag[0],
					EntrustAmount = inputOrderField.VolumeTotalOriginal,
					EntrustPrice = inputOrderField.LimitPrice
				};
				NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
				entrustError.ErrorInfo = info.NoticeContent;
				ResponseWaitHandle request = FindOrderRequest(entrustError.OrderRef, 0, 0);
				if (request != null)
				{
					// The waiter wakes to a reply that holds the native error text.
					request.GetResponse().SetError(info.NoticeContent);
					request.Set();
				}
			}
		}

		/// <summary>
		/// Cancel rejection. It matches with the pending flag true, the same flag OnEntrustPush
		/// uses for the second lookup, so it wakes the cancel request and not the original order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCtpCancelError(IntPtr pData, IntPtr pRspInfo)
		{
			if (pData != IntPtr.Zero && pRspInfo != IntPtr.Zero)
			{
				// FrontId, SessionId and OrderRef for the match come from the record members as
				// paired below.
				InvestorAccountRecord2 actionField = MarshalHelper.PtrToStructure<InvestorAccountRecord2>(pData);
				CTPEntrustErrorReturn entrustError = new CTPEntrustErrorReturn
				{
					FrontId = actionField.OrderRef,
					SessionId = actionField.RequestTime,
					OrderRef = actionField.AccountNumber,
					EntrustNo = actionField.ExchangeId,
					ContractCode = actionField.ExtraInfo
				};
				NoticeRecord info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
				entrustError.ErrorInfo = info.NoticeContent;
				// Front and session come from the record here, whereas OnCtpEntrustError passes 0
				// for both.
				ResponseWaitHandle request = FindOrderRequest(entrustError.OrderRef, entrustError.FrontId, entrustError.SessionId, isDeal: true);
				if (request != null)
				{
					request.GetResponse().SetError(info.NoticeContent);
					// The error is stored before Set, so the woken caller finds it.
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnInstrumentStatus(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnTradingNotice(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnErrorConditionalOrder(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnExecOrderReturn(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnExecOrderInsertError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnExecOrderActionError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnForQuoteInsertError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQuoteReturn(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQuoteInsertError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQuoteActionError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnForQuoteReturn(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCfmmcTradingAccountToken(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCombActionReturn(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCombActionInsertError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryContractBankResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryParkedOrderResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryParkedOrderActionResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryTradingNoticeResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryBrokerTradingParamsResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryBrokerTradingAlgosResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryCfmmcTokenResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnFromBankToFutureByBank(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnFromFutureToBankByBank(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRepealFromBankToFutureByBank(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRepealFromFutureToBankByBank(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnFromBankToFutureByFuture(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnFromFutureToBankByFuture(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRepealFromBankToFutureByFutureManual(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRepealFromFutureToBankByFutureManual(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQueryBankBalanceByFuture(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnBankToFutureError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnFutureToBankError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRepealBankToFutureError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRepealFutureToBankError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQueryBankBalanceError(IntPtr pData, IntPtr pRspInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRepealFromBankToFutureByFuture(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnRepealFromFutureToBankByFuture(IntPtr pData)
		{
		}

		/// <summary>
		/// The row is read but no fields are mapped, so each returned row adds an empty item.
		/// Callers can rely only on the count.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnBankSecuTransferResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				MarshalHelper.PtrToStructure<RateRecord>(pData);
				Reply<BankSecuTransferResponse> reply = (Reply<BankSecuTransferResponse>)request.GetResponse();
				BankSecuTransferResponse item = new BankSecuTransferResponse();
				// For example, three rows with the last one marked isLast leave three default
				// items in Result and then wake the caller.
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnBankSecuTransferAltResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			// Same flow as OnBankSecuTransferResponse. A different record type is read from pData,
			// and the same default items are added to a Reply<BankSecuTransferResponse>.
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				MarshalHelper.PtrToStructure<MarketDataRecord>(pData);
				Reply<BankSecuTransferResponse> reply = (Reply<BankSecuTransferResponse>)request.GetResponse();
				BankSecuTransferResponse item = new BankSecuTransferResponse();
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		/// <summary>
		/// Only the balance is filled. Every other field of the reused transfer-response type stays
		/// at its default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnQryBankBalanceResponse(IntPtr pData, IntPtr pRspInfo, int requestId, bool isLast)
		{
			ResponseWaitHandle request = FindRequest(requestId);
			if (request != null)
			{
				NoticeRecord info;
				if (pRspInfo != IntPtr.Zero)
				{
					info = MarshalHelper.PtrToStructure<NoticeRecord>(pRspInfo);
					if (info.NoticeSequence != 0)
					{
						request.GetResponse().SetError(info.NoticeContent);
						request.Set();
						return;
					}
				}
				if (pData == IntPtr.Zero)
				{
					request.Set();
					return;
				}
				// OccurBalance takes MinPrice from the record. Rows are appended in arrival order.
				PriceRangeRecord balanceField = MarshalHelper.PtrToStructure<PriceRangeRecord>(pData);
				Reply<BankTransferQryResponse> reply = (Reply<BankTransferQryResponse>)request.GetResponse();
				BankTransferQryResponse item = new BankTransferQryResponse
				{
					OccurBalance = balanceField.MinPrice
				};
				reply.Result.Add(item);
				if (isLast)
				{
					request.Set();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnOpenAccountByBank(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnCancelAccountByBank(IntPtr pData)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnChangeAccountByBank(IntPtr pData)
		{
		}

		/// <summary>
		/// Paces every request that goes through SendRequest. A single background consumer releases
		/// one waiting caller at a time, with at least 1200 ms between releases. nextQueryTime
		/// starts at the moment the throttle starts, so the first queued request is released at
		/// once. Because the wait sleeps in whole 1200 ms steps, the real gap can be longer. For
		/// example, if a request is queued 300 ms after the previous release, the deadline is still
		/// 900 ms away, so the loop sleeps once and releases it about 1500 ms after the previous
		/// one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartQueryThrottle()
		{
			// A local captured by the loop's closure. After this line, only the throttle task
			// reads or writes it, so it needs no lock.
			DateTime nextQueryTime = DateTime.Now;
			// Task.Run puts the loop on a thread-pool thread, which the loop then occupies for as
			// long as it runs.
			Task.Run(delegate
			{
				// Changes the priority of that pool thread, not of any caller.
				Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
				// GetConsumingEnumerable blocks while queueQuery is empty. Nothing shown ever
				// completes the collection, so this loop runs for the life of the process.
				foreach (AutoResetEvent item in queueQuery.GetConsumingEnumerable())
				{
					// The condition is checked again after each sleep. A request arriving after
					// the deadline has passed goes straight through.
					while (DateTime.Now <= nextQueryTime)
					{
						// Sleeps a full 1200 ms whatever time is left, so the gap can reach about
						// 2400 ms. For example, a request queued 1100 ms after a release sleeps
						// once and goes out about 2300 ms after that release.
						Thread.Sleep(1200);
					}
					// Releases exactly the caller that queued this event, and that caller then
					// returns from SendRequest.
					item.Set();
					// The next deadline is taken from the moment of release, not from when the
					// item was queued. A burst of callers is therefore spread out at least 1200 ms
					// apart.
					nextQueryTime = DateTime.Now.AddMilliseconds(1200.0);
				}
			});
		}

		/// <summary>
		/// Ids start at 0 and increase by one under their own lock. This keeps them unique across
		/// threads without holding lockTempPacket.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int NextRequestId()
		{
			lock (lockTempId)
			{
				// Returns the value before the increment. A counter of 5 gives id 5 and leaves 6.
				int result = RequestCounter;
				RequestCounter = result + 1;
				return result;
			}
		}
	}
}
