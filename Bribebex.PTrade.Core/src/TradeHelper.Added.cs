using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public static partial class TradeHelper
    {
        /// <summary>
        /// The Shanghai and Shenzhen exchange types (001's Constant.SH_EXCHANGE_TYPE and SZ_EXCHANGE_TYPE), under the
        /// names 018's multi-account order screen reads them by.
        /// </summary>
        public const string ExchangeType__SH = Constant.SH_EXCHANGE_TYPE;
        public const string ExchangeType__SZ = Constant.SZ_EXCHANGE_TYPE;

        /// <summary>
        /// Values 018's quick order puts on another program's rehearsal confirm (ParallelRehearsalRequest): no
        /// file gives them, so each is an opaque token made from its name.
        /// </summary>
        public const string Delegate = "{TradeHelper:Delegate}";
        public const string DataRight = "{TradeHelper:DataRight}";
        public const string CorporatePositionFlag = "{TradeHelper:CorporatePositionFlag}";
        public const string UseTimeFlag = "{TradeHelper:UseTimeFlag}";

        /// <summary>
        /// Whether the cash account that a menu's orders go through holds its password, which a logged-in
        /// account does (018's quick order checks it before it selects or orders). The menu, its station and
        /// whether to ask again do not change that here.
        /// </summary>
        public static bool ValidateCashAccountPassword(int menuKey, string opStation, bool askAgain)
        {
            var user = _global.SecuUser as User;
            return user != null && !string.IsNullOrEmpty(user.Password);
        }

        /// <summary>
        /// The outcome of an order confirm (018's quick order): true when the counter refused it (its code is
        /// shown once, while tipPending holds, and the screen keeps its input), false when it passed, null when
        /// there is no answer.
        /// </summary>
        public static bool? ProcessInputConfirmResult(InputConfirmResponse result, bool showTip, ref bool tipPending)
        {
            if (result == null)
            {
                return null;
            }
            if (result.ErrorNo == 0)
            {
                return false;
            }
            if (showTip && tipPending)
            {
                tipPending = false;
                MessageBox.Error(string.Format("下单确认未通过：{0}", result.ErrorNo), "提示");
            }
            return true;
        }

        /// <summary>
        /// The price <paramref name="rate"/> percent above the last close, the rows of 018's fast-trade panel's
        /// price list; with no close yet (0) the last price stands for it.
        /// </summary>
        public static double GetRateBy_LastClose(double last, double lastClose, int rate)
        {
            var close = lastClose > 0 ? lastClose : last;
            return System.Math.Round(close * (1 + rate / 100d), 3);
        }
    }
}
