/*
 * Get-only caller and session values that a request exposes; IsEncode is typed string, not bool.
 */
namespace Bribebex.TradeApi
{
    public interface IRequest
    {
        char OpEntrustWay { get; }
        string OpStation { get; }
        int BranchNo { get; }
        string ClientId { get; }
        string FundAccount { get; }
        string Password { get; }
        string UserToken { get; }
        string IsEncode { get; }
    }
}
