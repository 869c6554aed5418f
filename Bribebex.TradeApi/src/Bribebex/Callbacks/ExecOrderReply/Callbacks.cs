/*
 * Declares the delegate types that unmanaged code calls back into, each passing its data as raw
 * pointers or plain integers. Most take one of two shapes: a single pointer to a pushed record, or
 * a reply shape of record pointer, second pointer, integer request number and one-byte last flag.
 * A pointer can be read by copying it into a matching sequential struct with
 * Marshal.PtrToStructure. None carries an UnmanagedFunctionPointer attribute, so the runtime's
 * default calling convention applies and the native caller must use it. An instance handed to
 * native code must stay referenced from managed code while native code may still call it;
 * otherwise the garbage collector can free it.
 */
using System;
using System.Runtime.InteropServices;

namespace Bribebex.Callbacks.ExecOrderReply
{
    /// <summary>
    /// The I1 attribute marshals bIsLast as one byte, matching a one-byte native bool. Without it,
    /// bool is marshaled as a four-byte value that does not match. Every bIsLast parameter in this
    /// file carries the same attribute for the same reason.
    /// </summary>
    internal delegate void ExecOrderReplyHandler(IntPtr pExecOrder, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.OpenAccount
{
    /// <summary>
    /// Push shape: a single pointer with no request number, so nothing in the call ties it to an
    /// earlier request.
    /// </summary>
    internal delegate void OpenAccountHandler(IntPtr pOpenAccount);
}

namespace Bribebex.Callbacks.CancelAccount
{
    internal delegate void CancelAccountHandler(IntPtr pCancelAccount);
}

namespace Bribebex.Callbacks.InputQuoteAction
{
    internal delegate void InputQuoteActionHandler(IntPtr pInputQuoteAction, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.AuthenticateResponse
{
    internal delegate void AuthenticateResponseHandler(IntPtr pRspAuthenticateField, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.InputCombAction
{
    /// <summary>
    /// Two-pointer shape with no request number or last flag. InputQuoteHandler,
    /// QueryAccountHandler and ReqTransferErrorHandler share it.
    /// </summary>
    internal delegate void InputCombActionHandler(IntPtr pInputCombAction, IntPtr pRspInfo);
}

namespace Bribebex.Callbacks.TransferResponse
{
    /// <summary>
    /// Same signature as RspTransferHandler, but the two are distinct delegate types, so an
    /// instance of one cannot be assigned to the other without wrapping it.
    /// </summary>
    internal delegate void TransferResponseHandler(IntPtr pRspTransfer);
}

namespace Bribebex.Callbacks.InvestorPositionDetail
{
    internal delegate void InvestorPositionDetailHandler(IntPtr pInvestorPositionDetail, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.ErrorConditionalOrder
{
    internal delegate void ErrorConditionalOrderHandler(IntPtr pErrorConditionalOrder);
}

namespace Bribebex.Callbacks.UserPasswordUpdate
{
    internal delegate void UserPasswordUpdateHandler(IntPtr pUserPasswordUpdate, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.TimeLapse
{
    /// <summary>
    /// The only delegate here that takes no pointer, so its single int argument needs no
    /// unmarshaling.
    /// </summary>
    internal delegate void TimeLapseHandler(int nTimeLapse);
}

namespace Bribebex.Callbacks.InputQuote
{
    internal delegate void InputQuoteHandler(IntPtr pInputForQuote, IntPtr pRspInfo);
}

namespace Bribebex.Callbacks.InstrumentStatus
{
    internal delegate void InstrumentStatusHandler(IntPtr pInstrumentStatus);
}

namespace Bribebex.Callbacks.UserLogout
{
    internal delegate void UserLogoutHandler(IntPtr pUserLogout, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.TransferSerial
{
    internal delegate void TransferSerialHandler(IntPtr pTransferSerial, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.TradingNotice
{
    internal delegate void TradingNoticeHandler(IntPtr pTradingNoticeInfo);
}

namespace Bribebex.Callbacks.ReqTransfer
{
    internal delegate void ReqTransferHandler(IntPtr pReqTransfer, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.InvestorPosition
{
    internal delegate void InvestorPositionHandler(IntPtr pInvestorPosition, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.RepealResponse
{
    /// <summary>
    /// Same signature as RepealNoticeHandler; like the transfer pair, the two are separate types
    /// and are not interchangeable.
    /// </summary>
    internal delegate void RepealResponseHandler(IntPtr pRspRepeal);
}

namespace Bribebex.Callbacks.InputQuoteReply
{
    internal delegate void InputQuoteReplyHandler(IntPtr pInputQuote, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.ExchangeRate
{
    internal delegate void ExchangeRateHandler(IntPtr pExchangeRate, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.ProductGroup
{
    internal delegate void ProductGroupHandler(IntPtr pProductGroup, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.AccountKey
{
    internal delegate void AccountKeyHandler(IntPtr pCFMMCTradingAccountKey, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.OrderReply
{
    /// <summary>
    /// Native code supplies the arguments by position, so reordering these parameters or changing
    /// the int's width breaks every call through this delegate.
    /// </summary>
    internal delegate void OrderReplyHandler(IntPtr pOrder, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.QueryAccount
{
    internal delegate void QueryAccountHandler(IntPtr pReqQueryAccount, IntPtr pRspInfo);
}

namespace Bribebex.Callbacks.ExecOrder
{
    internal delegate void ExecOrderHandler(IntPtr pExecOrder);
}

namespace Bribebex.Callbacks.InputOrder
{
    internal delegate void InputOrderHandler(IntPtr pInputOrder, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.RspTransfer
{
    internal delegate void RspTransferHandler(IntPtr pRspTransfer);
}

namespace Bribebex.Callbacks.TradeReply
{
    internal delegate void TradeReplyHandler(IntPtr pTrade, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.RepealNotice
{
    internal delegate void RepealNoticeHandler(IntPtr pRspRepeal);
}

namespace Bribebex.Callbacks.ReqTransferError
{
    internal delegate void ReqTransferErrorHandler(IntPtr pReqTransfer, IntPtr pRspInfo);
}

namespace Bribebex.Callbacks.BrokerTradingAlgos
{
    internal delegate void BrokerTradingAlgosHandler(IntPtr pBrokerTradingAlgos, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.SettlementInfo
{
    internal delegate void SettlementInfoHandler(IntPtr pSettlementInfo, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.ForQuote
{
    internal delegate void ForQuoteResponseHandler(IntPtr pForQuoteRsp);
}

namespace Bribebex.Callbacks.InstrumentOrderCommRate
{
    internal delegate void InstrumentOrderCommRateHandler(IntPtr pInstrumentOrderCommRate, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.InvestorResponse
{
    internal delegate void InvestorResponseHandler(IntPtr pInvestor, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.InvestorProductGroupMargin
{
    internal delegate void InvestorProductGroupMarginHandler(IntPtr pInvestorProductGroupMargin, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace Bribebex.Callbacks.AccountToken
{
    internal delegate void AccountTokenHandler(IntPtr pCFMMCTradingAccountToken);
}
