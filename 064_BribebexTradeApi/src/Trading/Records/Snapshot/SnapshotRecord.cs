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
		public App.Callbacks.Notification.SimpleNotificationHandler DepthMarketDataSlot;

		public global::OnFrontDisconnected ExecOrderSlot;

		public Bribebex.Callbacks.TimeLapse.TimeLapseHandler ExecOrderActionSlot;

		public Bribebex.Callbacks.AuthenticateResponse.AuthenticateResponseHandler InputQuoteSlot;

		public App.Callbacks.UserLogin.UserLoginHandler QuoteActionSlot;

		public Bribebex.Callbacks.UserLogout.UserLogoutHandler OptionInstrumentSlot;

		public Bribebex.Callbacks.UserPasswordUpdate.UserPasswordUpdateHandler BatchOrderSlot;

		public global::OnTradingAccountPasswordUpdate CombinePositionSlot;

		public Bribebex.Callbacks.InputOrder.InputOrderHandler TradeRecordSlot;

		public App.Callbacks.ParkedOrder.ParkedOrderHandler InvestorSlot;

		public global::OnParkedOrderActionReturned MarketDataSlot;

		public global::OnInputOrderAction ParkedOrderSlot;

		public global::OnQueryMaxOrderVolume OrderSlot;

		public Trading.Callbacks.SettlementInfo.SettlementInfoHandler SettlementConfirmSlot;

		public Trading.Callbacks.RemoveParked.RemoveParkedHandler RemoveParkedSlot;

		public global::OnRemoveParkedOrderAction QueryAccountSlot;

		public global::OnInputExecOrderReply CombineDetailSlot;

		/// <summary>
		/// Handlers for replies with a bIsLast flag must use the one-byte bool declaration. Slot
		/// types must match the native signature expected at that offset.
		/// </summary>
		public Trading.Callbacks.ExecOrder.ExecOrderResponseHandler ExecOrderResponseSlot;

		public Trading.Callbacks.QuoteInput.QuoteInputResponseHandler InputQuoteResponseSlot;

		public Bribebex.Callbacks.InputQuoteReply.InputQuoteReplyHandler OptionCostSlot;

		public Bribebex.Callbacks.InputQuoteAction.InputQuoteActionHandler OptionTradeSlot;

		public Trading.Callbacks.OptionCombAction.OptionCombActionHandler QuoteResponseSlot;

		public Bribebex.Callbacks.OrderReply.OrderReplyHandler QuoteRecordSlot;

		public Bribebex.Callbacks.TradeReply.TradeReplyHandler BankTransferSlot;

		public Bribebex.Callbacks.InvestorPosition.InvestorPositionHandler FundTransferSlot;

		public App.Callbacks.TradingAccount.TradingAccountHandler StatusSlot;

		public Bribebex.Callbacks.InvestorResponse.InvestorResponseHandler PriceSlot;

		public global::OnTradingCode NoticeSlot;

		public App.Callbacks.InstrumentMarginRate.InstrumentMarginRateHandler GatewaySlot;

		public global::OnInstrumentCommissionRate DepositSlot;

		public global::OnExchange FeeSlot;

		public global::OnProduct MarginSlot;

		public Trading.Callbacks.Instrument.InstrumentResponseHandler InstrumentResponseSlot;

		public Trading.Callbacks.DepthMarketData.DepthMarketDataResponseHandler TradeCostSlot;

		public Bribebex.Callbacks.SettlementInfo.SettlementInfoHandler QuoteCostSlot;

		public global::OnTransferBank DepthSlot;

		public Bribebex.Callbacks.InvestorPositionDetail.InvestorPositionDetailHandler ExchangeSlot;

		public global::OnNotice ClearingSlot;

		public Trading.Callbacks.SettlementConfirm.SettlementConfirmHandler SettlementInfoSlot;

		public Trading.Callbacks.CombinePosition.CombinePositionDetailHandler PositionDetailSlot;

		public Bribebex.Callbacks.AccountKey.AccountKeyHandler NoticeDetailSlot;

		public App.Callbacks.EWarrantOffset.EWarrantOffsetHandler TransferDetailSlot;

		public Bribebex.Callbacks.InvestorProductGroupMargin.InvestorProductGroupMarginHandler LimitSlot;

		public global::OnExchangeMarginRate LockSlot;

		public App.Callbacks.ExchangeMarginRateAdjust.ExchangeMarginRateAdjustHandler AccountSlot;

		public Bribebex.Callbacks.ExchangeRate.ExchangeRateHandler TradeSlot;

		public global::OnSecAgentAcIdMap ProfitSlot;

		public Bribebex.Callbacks.ProductGroup.ProductGroupHandler ProductGroupSlot;

		public Bribebex.Callbacks.InstrumentOrderCommRate.InstrumentOrderCommRateHandler BrokerSlot;

		public Trading.Callbacks.OptionCost.OptionCostResponseHandler CommissionSlot;

		public global::OnOptionInstrCommRate RateSlot;

		public Bribebex.Callbacks.ExecOrderReply.ExecOrderReplyHandler DeliverySlot;

		public global::OnForQuote ExpiryDateSlot;

		public global::OnQuote OrderCancelSlot;

		public global::OnCombInstrumentGuard OrderInsertSlot;

		public global::OnCombAction OrderStatusSlot;

		public Bribebex.Callbacks.TransferSerial.TransferSerialHandler OrderMatchSlot;

		public global::OnAccountRegister TradeNoticeSlot;

		public global::OnGenericResponse ContractSlot;

		public global::OnOrderNotice UserSlot;

		public global::OnTrade LoginSlot;

		public global::OnInputOrder LogoutSlot;

		public global::OnOrderAction PasswordSlot;

		public Bribebex.Callbacks.InstrumentStatus.InstrumentStatusHandler CertificateSlot;

		public Bribebex.Callbacks.TradingNotice.TradingNoticeHandler HeartbeatSlot;

		public Bribebex.Callbacks.ErrorConditionalOrder.ErrorConditionalOrderHandler ErrorSlot;

		public Bribebex.Callbacks.ExecOrder.ExecOrderHandler SessionSlot;

		public global::OnInputExecOrder FrontSlot;

		public global::OnExecOrderAction ServerSlot;

		public Bribebex.Callbacks.InputQuote.InputQuoteHandler QueueSlot;

		public Trading.Callbacks.QuoteSingle.QuoteHandler CacheSlot;

		public Trading.Callbacks.QuoteConfirm.QuoteConfirmHandler BufferSlot;

		public global::OnQuoteAction StreamSlot;

		public WE7rAIpYr2wOXbPyO9p.ForQuoteHandler ChannelSlot;

		public Bribebex.Callbacks.AccountToken.AccountTokenHandler TopicSlot;

		public global::OnCombActionNotice RoutingSlot;

		public Bribebex.Callbacks.InputCombAction.InputCombActionHandler SubscribeSlot;

		public App.Callbacks.ContractBank.ContractBankHandler UnsubscribeSlot;

		public global::OnParkedOrder ResumeSlot;

		public global::OnParkedOrderActionReceived PauseSlot;

		public global::OnTradingNotice ResetSlot;

		public global::OnBrokerTradingParams FlushSlot;

		public Bribebex.Callbacks.BrokerTradingAlgos.BrokerTradingAlgosHandler SyncSlot;

		public global::OnQueryCFMMCTradingAccountToken ReplySlot;

		public wlmNI5UCwSYG2TLvxnd.BankToFutureHandler RequestSlot;

		public Bribebex.Callbacks.RspTransfer.RspTransferHandler ResponseSlot;

		public Bribebex.Callbacks.RepealNotice.RepealNoticeHandler NotifySlot;

		public Bribebex.Callbacks.RepealResponse.RepealResponseHandler ReturnSlot;

		/// <summary>
		/// This slot takes a handler with a single pointer argument.
		/// </summary>
		public Trading.Callbacks.TransferResult.TransferResultHandler TransferResultSlot;

		public Bribebex.Callbacks.TransferResponse.TransferResponseHandler ReportSlot;

		public global::OnRepealAcknowledge StatementSlot;

		public App.Callbacks.RepealResponse.RepealResponseHandler ChargeSlot;

		public global::OnNotifyQueryAccount RiskSlot;

		public Bribebex.Callbacks.ReqTransferError.ReqTransferErrorHandler LedgerSlot;

		public global::OnTransferRequest VoucherSlot;

		/// <summary>
		/// This slot takes a two-argument handler with no request id or last flag.
		/// </summary>
		public Trading.Callbacks.ReqRepeal.RepealResponseHandler RepealSlot;

		public global::OnRepealRequest RepealRecordSlot;

		public Bribebex.Callbacks.QueryAccount.QueryAccountHandler ReqRecordSlot;

		public global::OnRepealNotice QueryRecordSlot;

		public global::OnRepealStatus ExtraSlot;

		public Bribebex.Callbacks.ReqTransfer.ReqTransferHandler ExtraDetailSlot;

		public Trading.Callbacks.Transfer.TransferResponseHandler TransferResponseSlot;

		public Trading.Callbacks.QueryAccount.QueryAccountHandler AccountQuerySlot;

		public Bribebex.Callbacks.OpenAccount.OpenAccountHandler AccountLimitSlot;

		public Bribebex.Callbacks.CancelAccount.CancelAccountHandler AccountFeeSlot;

		/// <summary>
		/// This is the final slot. The struct size equals the slot count times the pointer size.
		/// </summary>
		public global::OnChangeAccount AccountDepositSlot;
	}
}
