/*
 * Base for FutuLoginRequest; it only forwards the user to Request.
 */
namespace Bribebex.TradeApi
{
  public abstract class FutuRequest : Request
  {
    public FutuRequest(IUser user) : base(user)
    {
    }
  }
}
