/*
 * Handles the export service's incoming messages. Login messages cache the logged-in user object
 * for their account type. General and notify messages are queued only while their own flag is set.
 * It also chooses an export interval from two user config items.
 */
using CsvHelper;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Application = System.Windows.Forms.Application;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnUserLogin(UserLoginMessage message)
        {
            // User types not listed here leave every cached user unchanged.
            switch (message.UserType)
            {
                case UserType.Secu:
                    _secuUser = _global.SecuUser;
                    break;
                case UserType.Futu:
                    _futuUser = _global.FutuUser;
                    // This is only recomputed on a Futu login, so it keeps its old value across
                    // other logins.
                    isJunshengFutures = _futuUser.Api.ApiType == ApiType.Junsheng;
                    break;
                case UserType.Option:
                    _optionUser = (OptionUser)_global.OptionUser;
                    break;
                case UserType.Credit:
                    _creUser = (CreUser)_global.CreUser;
                    break;
                case UserType.Swap:
                    _swapUser = _global.SwapUser;
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnMessageReceived(MessageBase message)
        {
            // Messages that arrive while _flag05 is off are dropped, not buffered.
            if (!_flag05) return;
            _messageQueue.Add(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnNotifyReceived(NotifyMessage message)
        {
            if (!_flag07) return;
            _notifyQueue.Add(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int GetExportInterval()
        {
            // The interval stays 60 only when the first item is absent and the second is present.
            // For example, both items present gives 1.
            int interval = 60;
            if (_global.UserConfig.GetItem(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(14148)) != null)
                interval = 1;
            else if (_global.UserConfig.GetItem(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(14214)) == null)
                interval = 1;
            return interval;
        }
    }
}
