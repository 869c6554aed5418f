/*
 * Lets a caller trigger a token refresh through an assignable handler, and does nothing if no
 * handler is set.
 */
using System;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class EnhanceSchemeCall
    {
        public void tokenRefresh()
        {
            HandleTokenRefreshFunc?.Invoke();
        }

        public Action HandleTokenRefreshFunc;
    }
}
