/*
 * Message whose only payload is a single shortcut.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    public class ShortcutMessage : MessageBase
    {
        public IShortcut Shortcut
        {
            get;
            set;
        }

        public ShortcutMessage()
        {
        }
    }
}
