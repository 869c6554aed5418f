// Signatures of the native trader callbacks that SnapshotRecord holds, one per slot, as the handlers
// of TradeApiClient take them.
using System;
using System.Runtime.InteropServices;

namespace dPEttCCwa8EvR3HNPGR
{
    internal delegate void OnFrontDisconnected(int reason);
}

namespace pvuXHRCmOSH8yF6NGOh
{
    internal delegate void OnTradingAccountPasswordUpdate(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace qNBiJVCBlvD6URbxLXy
{
    internal delegate void OnParkedOrderActionReturned(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace ccISGbCYWQvpvWpKTt0
{
    internal delegate void OnInputOrderAction(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace hFGctrCcJCTTajygfON
{
    internal delegate void OnQueryMaxOrderVolume(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace bjHP42CAFQy2UDB0XwU
{
    internal delegate void OnRemoveParkedOrderAction(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace rhU0etCJc8PaaK7B5v1
{
    internal delegate void OnInputExecOrderReply(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace jpagkbXvbteV2AL7mqA
{
    internal delegate void OnTradingCode(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace obcF2AX1PtrMOCbw2Ll
{
    internal delegate void OnInstrumentCommissionRate(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace aS1TOZXxgcjDugb2sA0
{
    internal delegate void OnExchange(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace rQpZCWXNGtKMoO0lBMg
{
    internal delegate void OnProduct(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace gbOhVYX4aWKf8nbFLdX
{
    internal delegate void OnTransferBank(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace dqHDKKXdcD9hjXKiaPj
{
    internal delegate void OnNotice(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace ciNfpaXcXRffs44qeBP
{
    internal delegate void OnExchangeMarginRate(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace aF35PlXA5ZJfOjnaiLK
{
    internal delegate void OnSecAgentAcIdMap(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace f6x7JRXPMs9uXNNJvUQ
{
    internal delegate void OnOptionInstrCommRate(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace tDyofuXzEkTJRl8iIF4
{
    internal delegate void OnForQuote(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace e0BNUKpCr0aYgrydu6h
{
    internal delegate void OnQuote(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace kriNwAppSO37eD0cUv6
{
    internal delegate void OnCombInstrumentGuard(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace aGXFG0phpiwcLsqWYw3
{
    internal delegate void OnCombAction(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace aMfmDFpe8iSIoycssjQ
{
    internal delegate void OnAccountRegister(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace rha8Y1pvmdaP4m06p5r
{
    internal delegate void OnGenericResponse(IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace qeYnQ6p6AgDiEX7olBh
{
    internal delegate void OnOrderNotice(IntPtr pData);
}

namespace ev9G3Kp1t8i61pom2vH
{
    internal delegate void OnTrade(IntPtr pData);
}

namespace mRFWXepx5vSZ5mEMMiT
{
    internal delegate void OnInputOrder(IntPtr pData, IntPtr pRspInfo);
}

namespace hiWuhWpNg0vZf7IASxi
{
    internal delegate void OnOrderAction(IntPtr pData, IntPtr pRspInfo);
}

namespace ihXfwIpbNeydtlOjxP3
{
    internal delegate void OnInputExecOrder(IntPtr pData, IntPtr pRspInfo);
}

namespace aNPG0ZpdbNN1GUbGiGO
{
    internal delegate void OnExecOrderAction(IntPtr pData, IntPtr pRspInfo);
}

namespace rfDCWgpBed29ToVK2VP
{
    internal delegate void OnQuoteAction(IntPtr pData, IntPtr pRspInfo);
}

namespace WE7rAIpYr2wOXbPyO9p
{
    internal delegate void ForQuoteHandler(IntPtr pData);
}

namespace dbARjQpHooZl1wFmCM5
{
    internal delegate void OnCombActionNotice(IntPtr pData);
}

namespace bfpiqHpJ1UbMsVIobtS
{
    internal delegate void OnParkedOrder(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace mg7a0CpLsJCh588hHNj
{
    internal delegate void OnParkedOrderActionReceived(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace gvb86dpQ3iha35hiomj
{
    internal delegate void OnTradingNotice(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace lnGuFLpPCCDeM3tRD1D
{
    internal delegate void OnBrokerTradingParams(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace jtPrE7pzgBkPCgWLykL
{
    internal delegate void OnQueryCFMMCTradingAccountToken(IntPtr pData, IntPtr pRspInfo, int requestId, [MarshalAs(UnmanagedType.I1)] bool isLast);
}

namespace wlmNI5UCwSYG2TLvxnd
{
    internal delegate void BankToFutureHandler(IntPtr pData);
}

namespace qXtS67U6wL8JGJbvHkO
{
    internal delegate void OnRepealAcknowledge(IntPtr pData);
}

namespace phIBjvUx8dCG1eOdyrT
{
    internal delegate void OnNotifyQueryAccount(IntPtr pData);
}

namespace nCRwXWUwInnIQHK0dNt
{
    internal delegate void OnTransferRequest(IntPtr pData, IntPtr pRspInfo);
}

namespace c7DXUKUgDXs9c5k4anW
{
    internal delegate void OnRepealRequest(IntPtr pData, IntPtr pRspInfo);
}

namespace iLmYRNUb2NQ0R0JHrft
{
    internal delegate void OnRepealNotice(IntPtr pData);
}

namespace ssdZhOUdqNlDCi57gnu
{
    internal delegate void OnRepealStatus(IntPtr pData);
}

namespace kObI6AUc3KSMef2NF2h
{
    internal delegate void OnChangeAccount(IntPtr pData);
}
namespace TopicRequests
{
    /// <summary>How a private or public stream is resumed after a reconnect.</summary>
    internal enum TopicRequest
    {
        THOST_TERT_RESTART = 0,
        THOST_TERT_RESUME = 1,
        THOST_TERT_QUICK = 2,
    }
}
