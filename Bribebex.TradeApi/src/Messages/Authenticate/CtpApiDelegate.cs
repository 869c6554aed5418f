/*
 * Declares delegate signatures for native code to call back through, each receiving raw pointers
 * rather than structs. A handler must marshal each pointed-to block into a matching managed struct
 * itself. Most take two pointers plus an Int32 and a Boolean, while two take pointers only.
 */
using System;
using System.Runtime.InteropServices;

using Messages.PasswordUpdate;

namespace Messages.Authenticate
{
    /// <summary>
    /// The I1 attribute makes the Boolean cross as a single byte, where zero means false; without
    /// it the marshaler would expect a four-byte Win32 BOOL instead.
    /// </summary>
    internal delegate void AuthenticateHandler(System.IntPtr pRspAuthenticateField, System.IntPtr pRspInfo, Int32 nRequestID, [MarshalAsAttribute(UnmanagedType.I1)] Boolean bIsLast);
}

namespace Messages.PasswordUpdate
{
    internal delegate void PasswordUpdateHandler(System.IntPtr pUserPasswordUpdate, System.IntPtr pRspInfo, Int32 nRequestID, [MarshalAsAttribute(UnmanagedType.I1)] Boolean bIsLast);
}

namespace Messages.OptionRate
{
    internal delegate void OptionRateHandler(System.IntPtr pOptionInstrCommRate, System.IntPtr pRspInfo, Int32 nRequestID, [MarshalAsAttribute(UnmanagedType.I1)] Boolean bIsLast);
}

namespace Messages.InputQuoteError
{
    /// <summary>
    /// This signature and the one below carry no Int32 or Boolean, so a native caller must pass
    /// exactly the pointers listed and nothing more.
    /// </summary>
    internal delegate void InputQuoteErrorHandler(System.IntPtr pInputQuote, System.IntPtr pRspInfo);
}

namespace Messages.ForQuoteResponse
{
    internal delegate void ForQuoteResponseHandler(System.IntPtr pForQuoteRsp);
}

namespace Messages.ParkedOrder
{
    internal delegate void ParkedOrderHandler(System.IntPtr pParkedOrderAction, System.IntPtr pRspInfo, Int32 nRequestID, [MarshalAsAttribute(UnmanagedType.I1)] Boolean bIsLast);
}

namespace Messages.Combination
{
    internal delegate void CombinationHandler(System.IntPtr pCombAction, System.IntPtr pRspInfo, Int32 nRequestID, [MarshalAsAttribute(UnmanagedType.I1)] Boolean bIsLast);
}

namespace Messages.SecAgentAccountMap
{
    internal delegate void SecAgentAccountMapHandler(System.IntPtr pSecAgentACIDMap, System.IntPtr pRspInfo, Int32 nRequestID, [MarshalAsAttribute(UnmanagedType.I1)] Boolean bIsLast);
}
