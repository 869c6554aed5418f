/*
 * Declares a sequential struct of delegate fields that the interop marshaller turns into a table
 * of native function pointers, one per field, so native code can call managed handlers by slot
 * position. Reading a slot's offset means counting the fields before it, each taking one pointer
 * size. A field left null marshals as a null pointer in its slot. A marshaled pointer calls into
 * managed code only while its delegate object stays reachable, so the delegates behind a filled
 * struct must be kept alive for as long as native code may call them.
 */
using System.Runtime.InteropServices;

namespace Trading.Records.Snapshot
{
	/// <summary>
	/// Each delegate field marshals as a single native function pointer. The field order alone
	/// fixes each slot's offset in the native table.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct SnapshotRecord
	{
		/// <summary>
		/// This is the first slot, at offset 0.
		/// </summary>
		public App.Callbacks.Notification.SimpleNotificationHandler DisconnectedSlot;

		/// <summary>
		/// This is the second slot, at offset 8 in a 64-bit process or 4 in a 32-bit one. Each
		/// later field adds one pointer size, so inserting, removing or reordering any field shifts
		/// every slot after it and makes native code call the wrong handler with the wrong
		/// arguments.
		/// </summary>
		public global::OnFrontDisconnected FrontConnectedSlot;

		public Bribebex.Callbacks.TimeLapse.TimeLapseHandler HeartBeatWarningSlot;

		public Bribebex.Callbacks.AuthenticateResponse.AuthenticateResponseHandler EntrustResponseSlot;

		public App.Callbacks.UserLogin.UserLoginHandler LoginResponseSlot;

		public Bribebex.Callbacks.UserLogout.UserLogoutHandler LogoutResponseSlot;

		public Bribebex.Callbacks.UserPasswordUpdate.UserPasswordUpdateHandler ModifyPwdResponseSlot;

		public global::OnTradingAccountPasswordUpdate TradingAccountPasswordUpdateResponseSlot;

		public Bribebex.Callbacks.InputOrder.InputOrderHandler CancelResponseSlot;

		public App.Callbacks.ParkedOrder.ParkedOrderHandler ParkedOrderResponseSlot;

		public global::OnParkedOrderActionReturned ParkedOrderActionResponseSlot;

		public global::OnInputOrderAction OrderResponseSlot;

		public global::OnQueryMaxOrderVolume MaxOrderAmountResponseSlot;

		/// <summary>
		/// This is slot 14, at offset 104 in a 64-bit process. Its type shares its simple name with
		/// the type of QrySettlementResponseSlot but comes from another namespace, so the two are
		/// distinct delegates and each slot marshals with its own declaration.
		/// </summary>
		public Trading.Callbacks.SettlementInfo.SettlementInfoHandler GenericReplySlot;

		public Trading.Callbacks.RemoveParked.RemoveParkedHandler RemoveParkedOrderResponseSlot;

		public global::OnRemoveParkedOrderAction RemoveParkedOrderActionResponseSlot;

		/// <summary>
		/// This is slot 17, at offset 128 in a 64-bit process, just before the slot whose handler
		/// uses the one-byte bool declaration.
		/// </summary>
		public global::OnInputExecOrderReply ExecOrderInsertResponseSlot;

		/// <summary>
		/// Handlers for replies with a bIsLast flag must use the one-byte bool declaration. Slot
		/// types must match the native signature expected at that offset.
		/// </summary>
		public Trading.Callbacks.ExecOrder.ExecOrderResponseHandler ExecOrderActionResponseSlot;

		public Trading.Callbacks.QuoteInput.QuoteInputResponseHandler ForQuoteInsertResponseSlot;

		public Bribebex.Callbacks.InputQuoteReply.InputQuoteReplyHandler QuoteInsertResponseSlot;

		public Bribebex.Callbacks.InputQuoteAction.InputQuoteActionHandler QuoteActionResponseSlot;

		public Trading.Callbacks.OptionCombAction.OptionCombActionHandler CombActionInsertResponseSlot;

		public Bribebex.Callbacks.OrderReply.OrderReplyHandler QryEntrustResponseSlot;

		public Bribebex.Callbacks.TradeReply.TradeReplyHandler QryDealResponseSlot;

		public Bribebex.Callbacks.InvestorPosition.InvestorPositionHandler QryHoldResponseSlot;

		public App.Callbacks.TradingAccount.TradingAccountHandler QryBalanceResponseSlot;

		public Bribebex.Callbacks.InvestorResponse.InvestorResponseHandler QryInvestorResponseSlot;

		public global::OnTradingCode QryTradingCodeResponseSlot;

		public App.Callbacks.InstrumentMarginRate.InstrumentMarginRateHandler QryMarginRateResponseSlot;

		public global::OnInstrumentCommissionRate QryCommissionRateResponseSlot;

		public global::OnExchange QryExchangeResponseSlot;

		public global::OnProduct QryContractTypeResponseSlot;

		public Trading.Callbacks.Instrument.InstrumentResponseHandler QryContractCodeResponseSlot;

		/// <summary>
		/// This is slot 34, at offset 264 in a 64-bit process or 132 in a 32-bit one. Its delegate
		/// carries a cdecl UnmanagedFunctionPointer attribute, so the pointer marshaled here uses
		/// that convention and passes bIsLast as one byte.
		/// </summary>
		public Trading.Callbacks.DepthMarketData.DepthMarketDataResponseHandler QryDepthMarketDataResponseSlot;

		/// <summary>
		/// Changing the declaration of SettlementInfoHandler in either namespace changes only the
		/// slot that names that namespace, here or at GenericReplySlot.
		/// </summary>
		public Bribebex.Callbacks.SettlementInfo.SettlementInfoHandler QrySettlementResponseSlot;

		public global::OnTransferBank QryBankInfoResponseSlot;

		public Bribebex.Callbacks.InvestorPositionDetail.InvestorPositionDetailHandler QryPositionDetailResponseSlot;

		public global::OnNotice QryNoticeResponseSlot;

		public Trading.Callbacks.SettlementConfirm.SettlementConfirmHandler QrySettlementConfirmResponseSlot;

		public Trading.Callbacks.CombinePosition.CombinePositionDetailHandler QryCombinePositionDetailResponseSlot;

		public Bribebex.Callbacks.AccountKey.AccountKeyHandler QryCfmmcAccountKeyResponseSlot;

		public App.Callbacks.EWarrantOffset.EWarrantOffsetHandler QryEWarrantOffsetResponseSlot;

		public Bribebex.Callbacks.InvestorProductGroupMargin.InvestorProductGroupMarginHandler QryProductGroupMarginResponseSlot;

		public global::OnExchangeMarginRate QryExchangeMarginRateResponseSlot;

		public App.Callbacks.ExchangeMarginRateAdjust.ExchangeMarginRateAdjustHandler QryExchangeMarginRateAdjustResponseSlot;

		public Bribebex.Callbacks.ExchangeRate.ExchangeRateHandler QryExchangeRateResponseSlot;

		public global::OnSecAgentAcIdMap QrySecAgentAcIdMapResponseSlot;

		public Bribebex.Callbacks.ProductGroup.ProductGroupHandler QryProductGroupResponseSlot;

		public Bribebex.Callbacks.InstrumentOrderCommRate.InstrumentOrderCommRateHandler QryOrderCommRateResponseSlot;

		public Trading.Callbacks.OptionCost.OptionCostResponseHandler QryOptionTradeCostResponseSlot;

		public global::OnOptionInstrCommRate QryOptionCommRateResponseSlot;

		public Bribebex.Callbacks.ExecOrderReply.ExecOrderReplyHandler QryExecOrderResponseSlot;

		public global::OnForQuote QryForQuoteResponseSlot;

		public global::OnQuote QryQuoteResponseSlot;

		public global::OnCombInstrumentGuard QryCombInstrumentGuardResponseSlot;

		public global::OnCombAction QryCombActionResponseSlot;

		public Bribebex.Callbacks.TransferSerial.TransferSerialHandler QryBankTransferResponseSlot;

		public global::OnAccountRegister QryAccountRegisterResponseSlot;

		/// <summary>
		/// This is slot 59, at offset 464 in a 64-bit process.
		/// </summary>
		public global::OnGenericResponse ErrorResponseSlot;

		public global::OnOrderNotice EntrustPushSlot;

		public global::OnTrade DealPushSlot;

		public global::OnInputOrder CtpEntrustErrorSlot;

		public global::OnOrderAction CtpCancelErrorSlot;

		public Bribebex.Callbacks.InstrumentStatus.InstrumentStatusHandler InstrumentStatusSlot;

		public Bribebex.Callbacks.TradingNotice.TradingNoticeHandler TradingNoticeSlot;

		public Bribebex.Callbacks.ErrorConditionalOrder.ErrorConditionalOrderHandler ErrorConditionalOrderSlot;

		public Bribebex.Callbacks.ExecOrder.ExecOrderHandler ExecOrderReturnSlot;

		public global::OnInputExecOrder ExecOrderInsertErrorSlot;

		public global::OnExecOrderAction ExecOrderActionErrorSlot;

		public Bribebex.Callbacks.InputQuote.InputQuoteHandler ForQuoteInsertErrorSlot;

		public Trading.Callbacks.QuoteSingle.QuoteHandler QuoteReturnSlot;

		public Trading.Callbacks.QuoteConfirm.QuoteConfirmHandler QuoteInsertErrorSlot;

		public global::OnQuoteAction QuoteActionErrorSlot;

		public Bribebex.Callbacks.ForQuote.ForQuoteHandler ForQuoteReturnSlot;

		public Bribebex.Callbacks.AccountToken.AccountTokenHandler CfmmcTradingAccountTokenSlot;

		public global::OnCombActionNotice CombActionReturnSlot;

		public Bribebex.Callbacks.InputCombAction.InputCombActionHandler CombActionInsertErrorSlot;

		/// <summary>
		/// This is slot 78, at offset 616 in a 64-bit process. Its position in the table comes only
		/// from its place among the fields, not from its name.
		/// </summary>
		public App.Callbacks.ContractBank.ContractBankHandler QryContractBankResponseSlot;

		public global::OnParkedOrder QryParkedOrderResponseSlot;

		public global::OnParkedOrderActionReceived QryParkedOrderActionResponseSlot;

		public global::OnTradingNotice QryTradingNoticeResponseSlot;

		public global::OnBrokerTradingParams QryBrokerTradingParamsResponseSlot;

		public Bribebex.Callbacks.BrokerTradingAlgos.BrokerTradingAlgosHandler QryBrokerTradingAlgosResponseSlot;

		public global::OnQueryCFMMCTradingAccountToken QryCfmmcTokenResponseSlot;

		public App.Callbacks.BankTransfer.BankToFutureHandler FromBankToFutureByBankSlot;

		public Bribebex.Callbacks.RspTransfer.RspTransferHandler FromFutureToBankByBankSlot;

		public Bribebex.Callbacks.RepealNotice.RepealNoticeHandler RepealFromBankToFutureByBankSlot;

		/// <summary>
		/// This is slot 88, at offset 696 in a 64-bit process. Three slots use delegates named
		/// RepealResponseHandler, from three namespaces, so the qualified name decides which
		/// signature marshals at each offset.
		/// </summary>
		public Bribebex.Callbacks.RepealResponse.RepealResponseHandler RepealFromFutureToBankByBankSlot;

		/// <summary>
		/// This slot takes a handler with a single pointer argument.
		/// </summary>
		public Trading.Callbacks.TransferResult.TransferResultHandler FromBankToFutureByFutureSlot;

		public Bribebex.Callbacks.TransferResponse.TransferResponseHandler FromFutureToBankByFutureSlot;

		public global::OnRepealAcknowledge RepealFromBankToFutureByFutureManualSlot;

		/// <summary>
		/// This slot's RepealResponseHandler comes from a third namespace, separate from those at
		/// RepealFromFutureToBankByBankSlot and RepealBankToFutureErrorSlot. Only the one at
		/// RepealBankToFutureErrorSlot is described as two-argument.
		/// </summary>
		public App.Callbacks.RepealResponse.RepealResponseHandler RepealFromFutureToBankByFutureManualSlot;

		public global::OnNotifyQueryAccount QueryBankBalanceByFutureSlot;

		public Bribebex.Callbacks.ReqTransferError.ReqTransferErrorHandler BankToFutureErrorSlot;

		public global::OnTransferRequest FutureToBankErrorSlot;

		/// <summary>
		/// This slot takes a two-argument handler with no request id or last flag.
		/// </summary>
		public Trading.Callbacks.ReqRepeal.RepealResponseHandler RepealBankToFutureErrorSlot;

		/// <summary>
		/// This is slot 97, at offset 768 in a 64-bit process.
		/// </summary>
		public global::OnRepealRequest RepealFutureToBankErrorSlot;

		public Bribebex.Callbacks.QueryAccount.QueryAccountHandler QueryBankBalanceErrorSlot;

		public global::OnRepealNotice RepealFromBankToFutureByFutureSlot;

		public global::OnRepealStatus RepealFromFutureToBankByFutureSlot;

		public Bribebex.Callbacks.ReqTransfer.ReqTransferHandler BankSecuTransferResponseSlot;

		public Trading.Callbacks.Transfer.TransferResponseHandler BankSecuTransferAltResponseSlot;

		/// <summary>
		/// This is slot 103, at offset 816 in a 64-bit process. Its QueryAccountHandler is from a
		/// different namespace than the one at QueryBankBalanceErrorSlot, so the two slots marshal
		/// their own declarations.
		/// </summary>
		public Trading.Callbacks.QueryAccount.QueryAccountHandler QryBankBalanceResponseSlot;

		public Bribebex.Callbacks.OpenAccount.OpenAccountHandler OpenAccountByBankSlot;

		/// <summary>
		/// This is slot 105, at offset 832 in a 64-bit process. Only ChangeAccountByBankSlot
		/// follows it, at 840, so the table ends at 848 bytes on 64-bit and 424 on 32-bit.
		/// </summary>
		public Bribebex.Callbacks.CancelAccount.CancelAccountHandler CancelAccountByBankSlot;

		/// <summary>
		/// This is the final slot. The struct size equals the slot count times the pointer size.
		/// </summary>
		public global::OnChangeAccount ChangeAccountByBankSlot;
	}
}
