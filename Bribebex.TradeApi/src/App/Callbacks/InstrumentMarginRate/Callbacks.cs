/*
 * Declares delegate types whose signatures are shaped for unmanaged callbacks: each receives raw
 * pointers to native records instead of marshaled structs. Most also take an error-info pointer, a
 * request ID and a last-in-sequence flag, so one request can be answered across several calls. Two
 * take only a single record pointer, and one takes no arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Callbacks.InstrumentMarginRate
{
    /// <summary>
    /// bIsLast is marshaled as a one-byte bool (UnmanagedType.I1), not the default four-byte Win32
    /// BOOL, so the native side must pass a single byte.
    /// </summary>
    internal delegate void InstrumentMarginRateHandler(IntPtr pInstrumentMarginRate, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace App.Callbacks.ExchangeMarginRateAdjust
{
    internal delegate void ExchangeMarginRateAdjustHandler(IntPtr pExchangeMarginRateAdjust, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace App.Callbacks.RepealResponse
{
    /// <summary>
    /// Takes only the record pointer, with no error info, request ID or last flag.
    /// </summary>
    internal delegate void RepealResponseHandler(IntPtr pRspRepeal);
}

namespace App.Callbacks.UserLogin
{
    internal delegate void UserLoginHandler(IntPtr pRspUserLogin, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace App.Callbacks.Notification
{
    /// <summary>
    /// Has no arguments, so it reports only that an event occurred.
    /// </summary>
    internal delegate void SimpleNotificationHandler();
}

namespace App.Callbacks.BankTransfer
{
    internal delegate void TransferResponseHandler(IntPtr pRspTransfer);
}

namespace App.Callbacks.TradingAccount
{
    internal delegate void TradingAccountHandler(IntPtr pTradingAccount, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace App.Callbacks.ParkedOrder
{
    internal delegate void ParkedOrderHandler(IntPtr pParkedOrder, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace App.Callbacks.EWarrantOffset
{
    internal delegate void EWarrantOffsetHandler(IntPtr pEWarrantOffset, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}

namespace App.Callbacks.ContractBank
{
    internal delegate void ContractBankHandler(IntPtr pContractBank, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
