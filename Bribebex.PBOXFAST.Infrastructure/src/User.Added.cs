namespace Bribebex.PBOXFAST.Infrastructure
{
    public abstract partial class User
    {
        /// <summary>
        /// Another version's client state, whose flag guards the screen's resync of saved rows from
        /// the trade data: nothing of this version sets it, so it stays off.
        /// </summary>
        public static UserClientState Client { get; } = new UserClientState();
    }

    public class UserClientState
    {
        public bool ch97PK9Yf { get; set; }
    }
}
