	/*
	 * Delegate types for native callbacks, each receiving raw pointers to native records rather
	 * than managed objects, so a handler must read them itself, for example with
	 * Marshal.PtrToStructure into one of the marshalled structs. Most add a response-info pointer,
	 * a request id and a last-item flag. The rest drop some of these. A delegate instance passed
	 * to native code must stay referenced from managed code for as long as native code may call
	 * it, or the garbage collector can reclaim it and the call will fail.
	 */
	using System;
	using System.Runtime.InteropServices;
	/// <summary>
	/// The bool is marshalled as one byte through UnmanagedType.I1, not the four-byte default.
	/// Removing the attribute would make the managed and native views of this argument disagree. No
	/// UnmanagedFunctionPointer attribute is given, so each type here uses the platform's default
	/// calling convention.
	/// </summary>
	internal delegate void OnSecAgentAcIdMap ( IntPtr pSecAgentACIDMap , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnCombAction ( IntPtr pCombAction , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnAccountRegister ( IntPtr pAccountregister , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	/// <summary>
	/// Two-pointer shape with a payload and response info but no request id or last-item flag, so
	/// nothing in this signature ties the call to a request.
	/// </summary>
	internal delegate void OnExecOrderAction ( IntPtr pExecOrderAction , IntPtr pRspInfo );
	internal delegate void OnExchange ( IntPtr pExchange , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnParkedOrder ( IntPtr pParkedOrder , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnRemoveParkedOrderAction ( IntPtr pRemoveParkedOrderAction , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnRepealRequest ( IntPtr pReqRepeal , IntPtr pRspInfo );
	internal delegate void OnInputOrderAction ( IntPtr pInputOrderAction , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnExchangeMarginRate ( IntPtr pExchangeMarginRate , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	/// <summary>
	/// The only callback here with no pointer at all; it carries just an integer reason code.
	/// </summary>
	internal delegate void OnFrontDisconnected ( int nReason );
	/// <summary>
	/// Single-pointer shape: only the payload arrives, with no response info, request id or flag.
	/// </summary>
	internal delegate void OnCombActionNotice ( IntPtr pCombAction );
	internal delegate void OnNotice ( IntPtr pNotice , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnQuote ( IntPtr pQuote , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnTrade ( IntPtr pTrade );
	internal delegate void OnOptionInstrCommRate ( IntPtr pOptionInstrCommRate , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnTransferBank ( IntPtr pTransferBank , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnTradingNotice ( IntPtr pTradingNotice , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnQueryMaxOrderVolume ( IntPtr pQueryMaxOrderVolume , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnOrderAction ( IntPtr pOrderAction , IntPtr pRspInfo );
	internal delegate void OnRepealNotice ( IntPtr pRspRepeal );
	internal delegate void OnInputExecOrder ( IntPtr pInputExecOrder , IntPtr pRspInfo );
	internal delegate void OnTradingCode ( IntPtr pTradingCode , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnQueryCFMMCTradingAccountToken ( IntPtr pQueryCFMMCTradingAccountToken , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnChangeAccount ( IntPtr pChangeAccount );
	internal delegate void OnCombInstrumentGuard ( IntPtr pCombInstrumentGuard , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnBrokerTradingParams ( IntPtr pBrokerTradingParams , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnInputOrder ( IntPtr pInputOrder , IntPtr pRspInfo );
	/// <summary>
	/// Has exactly the same signature as OnParkedOrderActionReturned. Because they are separate
	/// delegate types, an instance of one cannot be assigned to the other without wrapping.
	/// </summary>
	internal delegate void OnParkedOrderActionReceived ( IntPtr pParkedOrderAction , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnTransferRequest ( IntPtr pReqTransfer , IntPtr pRspInfo );
	internal delegate void OnInstrumentCommissionRate ( IntPtr pInstrumentCommissionRate , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnNotifyQueryAccount ( IntPtr pNotifyQueryAccount );
	internal delegate void OnTradingAccountPasswordUpdate ( IntPtr pTradingAccountPasswordUpdate , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnParkedOrderActionReturned ( IntPtr pParkedOrderAction , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnRepealAcknowledge ( IntPtr pRspRepeal );
	internal delegate void OnOrderNotice ( IntPtr pOrder );
	internal delegate void OnProduct ( IntPtr pProduct , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnQuoteAction ( IntPtr pQuoteAction , IntPtr pRspInfo );
	/// <summary>
	/// Unlike OnInputExecOrder, this form also carries a request id and the last-item flag.
	/// </summary>
	internal delegate void OnInputExecOrderReply ( IntPtr pInputExecOrder , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	/// <summary>
	/// Carries no payload pointer, only response info, the request id and the flag.
	/// </summary>
	internal delegate void OnGenericResponse ( IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
	internal delegate void OnRepealStatus ( IntPtr pRspRepeal );
	internal delegate void OnForQuote ( IntPtr pForQuote , IntPtr pRspInfo , int nRequestID , [MarshalAs ( UnmanagedType.I1 )] bool bIsLast );
