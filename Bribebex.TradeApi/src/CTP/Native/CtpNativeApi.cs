/*
 * Declares the managed entry points into the native trader library at Libs\CTPAPI\CTPApi.dll, with
 * no logic of its own. CreateTraderApi returns an opaque handle. Every other entry point takes
 * that handle as its first argument, and Release is the one that takes it alone. The Register,
 * Subscribe, Init and Join calls set up and run the session. Each Req method passes the handle, a
 * pointer to an unmanaged request structure and an integer request ID, then returns the native
 * Int32 unchanged. Every declaration uses the Cdecl convention, and string arguments marshal as
 * ANSI.
 */
using System;
using System.Runtime.InteropServices;
using Trading.Records.Snapshot;

namespace Ctp.Native
{
    /// <summary>
    /// The class has no fields, so all session state lives in the native object behind the handle,
    /// and callers must keep and pass that handle themselves. Being internal, it can only be called
    /// from inside this assembly.
    /// </summary>
    internal class CtpNativeApi
    {
        /// <summary>
        /// The DLL is loaded and each export is bound lazily, on the first call to that method, so
        /// a missing file raises DllNotFoundException at that call rather than at startup. Every
        /// declaration repeats this relative path, so moving the DLL means editing all of them.
        /// Cdecl makes the caller pop the arguments. It has to agree with how the export was built,
        /// or the stack is left unbalanced after each call. The returned IntPtr is the handle that
        /// every later call here expects.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl,CharSet=CharSet.Ansi)]
        internal static extern IntPtr CreateTraderApi(string x);

        /// <summary>
        /// The class keeps no record of released handles, so tracking whether a handle is still
        /// live is left to the caller.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Release(IntPtr api);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Init(IntPtr pApi);

        /// <summary>
        /// The Int32 from Join is returned as is, with no meaning attached here. The class starts
        /// no thread of its own, so whichever managed thread calls Join waits until the native call
        /// returns.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 Join(IntPtr pApi);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern string GetTradingDay(IntPtr pApi);

        /// <summary>
        /// CharSet.Ansi turns the address into a null-terminated ANSI byte string in a temporary
        /// native buffer, and the marshaller frees that buffer when the call returns. Non-ASCII
        /// characters may not survive this conversion.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl,CharSet=CharSet.Ansi)]
        internal static extern void RegisterFront(IntPtr pApi,string pszFrontAddress);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern void RegisterNameServer(IntPtr pApi, string pszNsAddress);

        /// <summary>
        /// Unlike the address calls, this takes a raw pointer. The caller builds the structure in
        /// unmanaged memory, keeps it valid for the call, and frees it afterwards.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal  static extern void RegisterFensUserInfo(IntPtr api, IntPtr pFensUserInfo);

        /// <summary>
        /// This is one of two kinds of entry point whose argument is a managed type rather than
        /// IntPtr or string; the other is TopicRequest below. How SnapshotRecord is marshalled
        /// depends entirely on that type's own declaration.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RegisterTraderCallback(IntPtr pApi,SnapshotRecord cb);

        /// <summary>
        /// TopicRequest is passed by value, and both subscribe calls take the same type, so one
        /// value can serve for the private and the public topic.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SubscribePrivateTopic(IntPtr pApi,TopicRequests.TopicRequest resume);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SubscribePublicTopic(IntPtr pApi,TopicRequests.TopicRequest resume);

        /// <summary>
        /// From here to the end of the class, every method has the same shape: (handle, pointer,
        /// request ID) returning Int32. The pointer must refer to unmanaged memory that holds the
        /// native structure, for example memory filled with Marshal.StructureToPtr. That memory
        /// must stay valid for the call, and freeing it is the caller's job. nRequestID is a plain
        /// int chosen by the caller. ResponseWaitHandle in this assembly carries the same kind of
        /// int as its request id.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqAuthenticate(IntPtr pApi,IntPtr req, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqUserLogin(IntPtr pApi,IntPtr req, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqUserLogout(IntPtr pApi, IntPtr req, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqUserPasswordUpdate(IntPtr pApi, IntPtr pUserPasswordUpdate, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqTradingAccountPasswordUpdate(IntPtr pApi, IntPtr pTradingAccountPasswordUpdate, int nRequestID);

        /// <summary>
        /// Order-entry calls run from here through ReqCombActionInsert. Each call sends one new
        /// order, action, quote, exec or combination instruction, and nothing here retries when the
        /// Int32 reports a failure.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqOrderInsert(IntPtr pApi, IntPtr pInputOrder, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqParkedOrderInsert(IntPtr pApi, IntPtr pParkedOrder, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqParkedOrderAction(IntPtr pApi, IntPtr pParkedOrderAction, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqOrderAction(IntPtr pApi, IntPtr pInputOrderAction, int nRequestID);

        /// <summary>
        /// This name is spelled ReqQuery rather than ReqQry. With no EntryPoint given, DllImport
        /// binds by the managed method name, so it must match the native export exactly. A mismatch
        /// throws EntryPointNotFoundException on the first call, not at load time.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQueryMaxOrderVolume(IntPtr pApi, IntPtr pQryMaxOrderVolume, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqSettlementInfoConfirm(IntPtr pApi, IntPtr pSettlementInfoConfirm, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqRemoveParkedOrder(IntPtr pApi, IntPtr pRemoveParkedOrder, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqRemoveParkedOrderAction(IntPtr pApi, IntPtr pRemoveParkedOrderAction, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqExecOrderInsert(IntPtr pApi, IntPtr pInputExecOrder, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqExecOrderAction(IntPtr pApi, IntPtr pInputExecOrderAction, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqForQuoteInsert(IntPtr pApi, IntPtr pInputForQuote, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQuoteInsert(IntPtr pApi, IntPtr pInputQuote, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQuoteAction(IntPtr pApi, IntPtr pInputQuoteAction, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqCombActionInsert(IntPtr pApi, IntPtr pInputCombAction, int nRequestID);

        /// <summary>
        /// Query calls run from here to ReqQryBrokerTradingAlgos. Each takes a pointer to the query
        /// structure named by its parameter and returns only the Int32 of the call itself.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryOrder(IntPtr pApi, IntPtr pQryOrder, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryTrade(IntPtr pApi, IntPtr pQryTrade, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInvestorPosition(IntPtr pApi, IntPtr pQryInvestorPosition, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryTradingAccount(IntPtr pApi, IntPtr pQryTradingAccount, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInvestor(IntPtr pApi, IntPtr pQryInvestor, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryTradingCode(IntPtr pApi, IntPtr pQryTradingCode, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInstrumentMarginRate(IntPtr pApi, IntPtr pQryInstrumentMarginRate, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInstrumentCommissionRate(IntPtr pApi, IntPtr pQryInstrumentCommissionRate, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryExchange(IntPtr pApi, IntPtr pQryExchange, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryProduct(IntPtr pApi, IntPtr pQryProduct, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInstrument(IntPtr pApi, IntPtr pQryInstrument, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryDepthMarketData(IntPtr pApi, IntPtr pQryDepthMarketData, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQrySettlementInfo(IntPtr pApi, IntPtr pQrySettlementInfo, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryTransferBank(IntPtr pApi, IntPtr pQryTransferBank, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInvestorPositionDetail(IntPtr pApi, IntPtr pQryInvestorPositionDetail, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryNotice(IntPtr pApi, IntPtr pQryNotice, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQrySettlementInfoConfirm(IntPtr pApi, IntPtr pQrySettlementInfoConfirm, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInvestorPositionCombineDetail(IntPtr pApi, IntPtr pQryInvestorPositionCombineDetail, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryCFMMCTradingAccountKey(IntPtr pApi, IntPtr pQryCFMMCTradingAccountKey, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryEWarrantOffset(IntPtr pApi, IntPtr pQryEWarrantOffset, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInvestorProductGroupMargin(IntPtr pApi, IntPtr pQryInvestorProductGroupMargin, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryExchangeMarginRate(IntPtr pApi, IntPtr pQryExchangeMarginRate, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryExchangeMarginRateAdjust(IntPtr pApi, IntPtr pQryExchangeMarginRateAdjust, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryExchangeRate(IntPtr pApi, IntPtr pQryExchangeRate, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQrySecAgentACIDMap(IntPtr pApi, IntPtr pQrySecAgentACIDMap, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryProductGroup(IntPtr pApi, IntPtr pQryProductGroup, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryInstrumentOrderCommRate(IntPtr pApi, IntPtr pQryInstrumentOrderCommRate, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryOptionInstrTradeCost(IntPtr pApi, IntPtr pQryOptionInstrTradeCost, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryOptionInstrCommRate(IntPtr pApi, IntPtr pQryOptionInstrCommRate, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryExecOrder(IntPtr pApi, IntPtr pQryExecOrder, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryForQuote(IntPtr pApi, IntPtr pQryForQuote, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryQuote(IntPtr pApi, IntPtr pQryQuote, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryCombInstrumentGuard(IntPtr pApi, IntPtr pQryCombInstrumentGuard, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryCombAction(IntPtr pApi, IntPtr pQryCombAction, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryTransferSerial(IntPtr pApi, IntPtr pQryTransferSerial, int nRequestID);

        /// <summary>
        /// The lowercase r in Accountregister is kept because export lookup by name is
        /// case-sensitive. Renaming the method to the usual casing would make the first call fail
        /// with EntryPointNotFoundException.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryAccountregister(IntPtr pApi, IntPtr pQryAccountregister, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryContractBank(IntPtr pApi, IntPtr pQryContractBank, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryParkedOrder(IntPtr pApi, IntPtr pQryParkedOrder, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryParkedOrderAction(IntPtr pApi, IntPtr pQryParkedOrderAction, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryTradingNotice(IntPtr pApi, IntPtr pQryTradingNotice, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryBrokerTradingParams(IntPtr pApi, IntPtr pQryBrokerTradingParams, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQryBrokerTradingAlgos(IntPtr pApi, IntPtr pQryBrokerTradingAlgos, int nRequestID);

        /// <summary>
        /// This name also keeps the ReqQuery spelling, for the same exact-match reason as
        /// ReqQueryMaxOrderVolume.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQueryCFMMCTradingAccountToken(IntPtr pApi, IntPtr pQueryCFMMCTradingAccountToken, int nRequestID);

        /// <summary>
        /// The two transfer calls share one parameter name, pReqTransfer, which points to a
        /// transfer request structure. The balance query below takes pReqQueryAccount instead, so
        /// it must not be handed a transfer structure.
        /// </summary>
        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqFromBankToFutureByFuture(IntPtr pApi, IntPtr pReqTransfer, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqFromFutureToBankByFuture(IntPtr pApi, IntPtr pReqTransfer, int nRequestID);

        [DllImport(@"Libs\CTPAPI\CTPApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 ReqQueryBankAccountMoneyByFuture(IntPtr pApi, IntPtr pReqQueryAccount, int nRequestID);
    }
}
