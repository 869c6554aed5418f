/*
 * Message that carries only the user type of a login.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    public class UserLoginMessage : MessageBase
    {
        public UserType UserType { get; set; }
    }
}
