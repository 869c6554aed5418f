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
            // User types outside these five cases are ignored and leave every stored user
            // unchanged.
            switch (message.UserType)
            {
                case UserType.SECU:
                    Vt96JMnXxy = (SecuUser)FFh6S5yAng.SecuUser;
                    break;
                case UserType.FUTU:
                    yS465x24xt = (FutuUser)FFh6S5yAng.FutuUser;
                    // Recomputed on each futures login, so the flag follows the API type of the
                    // most recent futures user.
                    aYw6MPJpnY = yS465x24xt.Api.ApiType == ApiType.Junsheng;
                    break;
                case UserType.OPTION:
                    MWk6KvpRPc = (OptionUser)FFh6S5yAng.OptionUser;
                    break;
                case UserType.CREDIT:
                    Kg46EfjAv9 = (CreUser)FFh6S5yAng.CreUser;
                    break;
                case UserType.SWAP:
                    hle6Ue2AmI = (SwapUser)FFh6S5yAng.SwapUser;
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnMessageReceived(MessageBase message)
        {
            // Messages arriving while this flag is off are dropped, not held for later export.
            if (!ot26gDk4hr) return;
            AxB6R4IXVi.Add(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnNotifyReceived(NotifyMessage message)
        {
            // Notices are gated by their own flag, separately from trade messages.
            if (!aIe6PnfK66) return;
            Nl0Bqu6fXb.Add(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int GetExportInterval()
        {
            // Stays 60 only when the first config item is absent and the second is present; every
            // other combination gives 1.
            int num = 60;
            if (FFh6S5yAng.UserConfig.GetItem(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(14148)) != null)
                num = 1;
            else if (FFh6S5yAng.UserConfig.GetItem(smZ7ID43bFWgxRxgVm.c4BnMBFG7qxEVkM4NH.N4em9PI9Pj(14214)) == null)
                num = 1;
            return num;
        }
    }
}
