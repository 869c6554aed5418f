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

		public dPEttCCwa8EvR3HNPGR.OnFrontDisconnected ExecOrderSlot;

		public Bribebex.Callbacks.TimeLapse.TimeLapseHandler ExecOrderActionSlot;

		public Bribebex.Callbacks.AuthenticateResponse.AuthenticateResponseHandler InputQuoteSlot;

		public App.Callbacks.UserLogin.UserLoginHandler QuoteActionSlot;

		public Bribebex.Callbacks.UserLogout.UserLogoutHandler OptionInstrumentSlot;

		public Bribebex.Callbacks.UserPasswordUpdate.UserPasswordUpdateHandler BatchOrderSlot;

		public pvuXHRCmOSH8yF6NGOh.OnTradingAccountPasswordUpdate CombinePositionSlot;

		public Bribebex.Callbacks.InputOrder.InputOrderHandler TradeRecordSlot;

		public App.Callbacks.ParkedOrder.ParkedOrderHandler InvestorSlot;

		public qNBiJVCBlvD6URbxLXy.OnParkedOrderActionReturned MarketDataSlot;

		public ccISGbCYWQvpvWpKTt0.OnInputOrderAction ParkedOrderSlot;

		public hFGctrCcJCTTajygfON.OnQueryMaxOrderVolume OrderSlot;

		public Trading.Callbacks.SettlementInfo.SettlementInfoHandler SettlementConfirmSlot;

		public Trading.Callbacks.RemoveParked.RemoveParkedHandler RemoveParkedSlot;

		public bjHP42CAFQy2UDB0XwU.OnRemoveParkedOrderAction QueryAccountSlot;

		public rhU0etCJc8PaaK7B5v1.OnInputExecOrderReply CombineDetailSlot;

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

		public jpagkbXvbteV2AL7mqA.OnTradingCode NoticeSlot;

		public App.Callbacks.InstrumentMarginRate.InstrumentMarginRateHandler GatewaySlot;

		public obcF2AX1PtrMOCbw2Ll.OnInstrumentCommissionRate DepositSlot;

		public aS1TOZXxgcjDugb2sA0.OnExchange FeeSlot;

		public rQpZCWXNGtKMoO0lBMg.OnProduct MarginSlot;

		public Trading.Callbacks.Instrument.InstrumentResponseHandler InstrumentResponseSlot;

		public FSeJoAXSiRxbo4o9cMC.DepthMarketDataResponseHandler TradeCostSlot;

		public Bribebex.Callbacks.SettlementInfo.SettlementInfoHandler QuoteCostSlot;

		public gbOhVYX4aWKf8nbFLdX.OnTransferBank DepthSlot;

		public Bribebex.Callbacks.InvestorPositionDetail.InvestorPositionDetailHandler ExchangeSlot;

		public dqHDKKXdcD9hjXKiaPj.OnNotice ClearingSlot;

		public Trading.Callbacks.SettlementConfirm.SettlementConfirmHandler SettlementInfoSlot;

		public Trading.Callbacks.CombinePosition.CombinePositionDetailHandler PositionDetailSlot;

		public Bribebex.Callbacks.AccountKey.AccountKeyHandler NoticeDetailSlot;

		public App.Callbacks.EWarrantOffset.EWarrantOffsetHandler TransferDetailSlot;

		public Bribebex.Callbacks.InvestorProductGroupMargin.InvestorProductGroupMarginHandler LimitSlot;

		public ciNfpaXcXRffs44qeBP.OnExchangeMarginRate LockSlot;

		public App.Callbacks.ExchangeMarginRateAdjust.ExchangeMarginRateAdjustHandler AccountSlot;

		public Bribebex.Callbacks.ExchangeRate.ExchangeRateHandler TradeSlot;

		public aF35PlXA5ZJfOjnaiLK.OnSecAgentAcIdMap ProfitSlot;

		public Bribebex.Callbacks.ProductGroup.ProductGroupHandler ProductGroupSlot;

		public Bribebex.Callbacks.InstrumentOrderCommRate.InstrumentOrderCommRateHandler BrokerSlot;

		public Trading.Callbacks.OptionCost.OptionCostResponseHandler CommissionSlot;

		public f6x7JRXPMs9uXNNJvUQ.OnOptionInstrCommRate RateSlot;

		public Bribebex.Callbacks.ExecOrderReply.ExecOrderReplyHandler DeliverySlot;

		public tDyofuXzEkTJRl8iIF4.OnForQuote ExpiryDateSlot;

		public e0BNUKpCr0aYgrydu6h.OnQuote OrderCancelSlot;

		public kriNwAppSO37eD0cUv6.OnCombInstrumentGuard OrderInsertSlot;

		public aGXFG0phpiwcLsqWYw3.OnCombAction OrderStatusSlot;

		public Bribebex.Callbacks.TransferSerial.TransferSerialHandler OrderMatchSlot;

		public aMfmDFpe8iSIoycssjQ.OnAccountRegister TradeNoticeSlot;

		public rha8Y1pvmdaP4m06p5r.OnGenericResponse ContractSlot;

		public qeYnQ6p6AgDiEX7olBh.OnOrderNotice UserSlot;

		public ev9G3Kp1t8i61pom2vH.OnTrade LoginSlot;

		public mRFWXepx5vSZ5mEMMiT.OnInputOrder LogoutSlot;

		public hiWuhWpNg0vZf7IASxi.OnOrderAction PasswordSlot;

		public Bribebex.Callbacks.InstrumentStatus.InstrumentStatusHandler CertificateSlot;

		public Bribebex.Callbacks.TradingNotice.TradingNoticeHandler HeartbeatSlot;

		public Bribebex.Callbacks.ErrorConditionalOrder.ErrorConditionalOrderHandler ErrorSlot;

		public Bribebex.Callbacks.ExecOrder.ExecOrderHandler SessionSlot;

		public ihXfwIpbNeydtlOjxP3.OnInputExecOrder FrontSlot;

		public aNPG0ZpdbNN1GUbGiGO.OnExecOrderAction ServerSlot;

		public Bribebex.Callbacks.InputQuote.InputQuoteHandler QueueSlot;

		public Trading.Callbacks.QuoteSingle.QuoteHandler CacheSlot;

		public Trading.Callbacks.QuoteConfirm.QuoteConfirmHandler BufferSlot;

		public rfDCWgpBed29ToVK2VP.OnQuoteAction StreamSlot;

		public WE7rAIpYr2wOXbPyO9p.ForQuoteHandler ChannelSlot;

		public Bribebex.Callbacks.AccountToken.AccountTokenHandler TopicSlot;

		public dbARjQpHooZl1wFmCM5.OnCombActionNotice RoutingSlot;

		public Bribebex.Callbacks.InputCombAction.InputCombActionHandler SubscribeSlot;

		public App.Callbacks.ContractBank.ContractBankHandler UnsubscribeSlot;

		public bfpiqHpJ1UbMsVIobtS.OnParkedOrder ResumeSlot;

		public mg7a0CpLsJCh588hHNj.OnParkedOrderActionReceived PauseSlot;

		public gvb86dpQ3iha35hiomj.OnTradingNotice ResetSlot;

		public lnGuFLpPCCDeM3tRD1D.OnBrokerTradingParams FlushSlot;

		public Bribebex.Callbacks.BrokerTradingAlgos.BrokerTradingAlgosHandler SyncSlot;

		public jtPrE7pzgBkPCgWLykL.OnQueryCFMMCTradingAccountToken ReplySlot;

		public wlmNI5UCwSYG2TLvxnd.BankToFutureHandler RequestSlot;

		public Bribebex.Callbacks.RspTransfer.RspTransferHandler ResponseSlot;

		public Bribebex.Callbacks.RepealNotice.RepealNoticeHandler NotifySlot;

		public Bribebex.Callbacks.RepealResponse.RepealResponseHandler ReturnSlot;

		/// <summary>
		/// This slot takes a handler with a single pointer argument.
		/// </summary>
		public Trading.Callbacks.TransferResult.TransferResultHandler TransferResultSlot;

		public Bribebex.Callbacks.TransferResponse.TransferResponseHandler ReportSlot;

		public qXtS67U6wL8JGJbvHkO.OnRepealAcknowledge StatementSlot;

		public App.Callbacks.RepealResponse.RepealResponseHandler ChargeSlot;

		public phIBjvUx8dCG1eOdyrT.OnNotifyQueryAccount RiskSlot;

		public Bribebex.Callbacks.ReqTransferError.ReqTransferErrorHandler LedgerSlot;

		public nCRwXWUwInnIQHK0dNt.OnTransferRequest VoucherSlot;

		/// <summary>
		/// This slot takes a two-argument handler with no request id or last flag.
		/// </summary>
		public Trading.Callbacks.ReqRepeal.RepealResponseHandler RepealSlot;

		public c7DXUKUgDXs9c5k4anW.OnRepealRequest RepealRecordSlot;

		public Bribebex.Callbacks.QueryAccount.QueryAccountHandler ReqRecordSlot;

		public iLmYRNUb2NQ0R0JHrft.OnRepealNotice QueryRecordSlot;

		public ssdZhOUdqNlDCi57gnu.OnRepealStatus ExtraSlot;

		public Bribebex.Callbacks.ReqTransfer.ReqTransferHandler ExtraDetailSlot;

		public Trading.Callbacks.Transfer.TransferResponseHandler TransferResponseSlot;

		public Trading.Callbacks.QueryAccount.QueryAccountHandler AccountQuerySlot;

		public Bribebex.Callbacks.OpenAccount.OpenAccountHandler AccountLimitSlot;

		public Bribebex.Callbacks.CancelAccount.CancelAccountHandler AccountFeeSlot;

		/// <summary>
		/// This is the final slot. The struct size equals the slot count times the pointer size.
		/// </summary>
		public kObI6AUc3KSMef2NF2h.OnChangeAccount AccountDepositSlot;
	}
}
