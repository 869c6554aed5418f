/*
 * Declares three callback delegate types: data receipt with a stock wrapper and raw int pointer,
 * expiry notice with status, date and text, and market status change.
 */
namespace h5apiCharp
{
    using System.Runtime.CompilerServices;

    #region H5_RECV_FUNCTIONDelegate
    public unsafe delegate int H5_RECV_FUNCTIONDelegate(int iRegID, CH5IStockInfo lpStockInfo, int iResults, int* lpResultid, int iConnectID);
    #endregion

    #region FP_ON_EXPIREDelegate
    public delegate int FP_ON_EXPIREDelegate(CH5enumExpireStatus eExpireStatus, uint nExpireDate, string szExpireTip);
    #endregion

    #region ON_MKT_STATUSDelegate
    public delegate int ON_MKT_STATUSDelegate(int iMktType, int iConnectID, CH5enumMktStatu MktStatu);
    #endregion
}
