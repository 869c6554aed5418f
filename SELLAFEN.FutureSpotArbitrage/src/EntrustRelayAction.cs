/*
 * Holds three callbacks, for success, error and withdrawal outcomes, together with a string key.
 */
using System;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class EntrustRelayAction
    {
        public Action RightExcute { get; set; }
        public Action ErrorExcute { get; set; }
        public Action WithdrawExcute { get; set; }
        public string Key { get; set; }
    }

}
