/*
 * Delegate type for handlers that each receive one CTPEntrustErrorReturn value.
 */
namespace Bribebex.TradeApi
{
    public delegate void CTPEntrustErrorReturnEventHandler(CTPEntrustErrorReturn ret);
}
