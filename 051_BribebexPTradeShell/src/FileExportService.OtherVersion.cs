// Members of FileExportService that another version repeats; the built version holds each of them
// once (see the README's "Left out" list). Not compiled.
using System.Collections.Concurrent;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        // From FileExportService.12.cs: the main piece declares and creates this map as _charMap.
        private Dictionary<char, char> charMap;

        // From FileExportService.13.cs: the main piece declares and creates both queues.
        private readonly BlockingCollection<MessageBase> _messageQueue = new BlockingCollection<MessageBase>();
        private readonly BlockingCollection<NotifyMessage> _notifyQueue = new BlockingCollection<NotifyMessage>();

        // From FileExportService.13.cs: the version's OnUserLogin (FileExportService.3.cs) stores
        // the five users; this one hands on to a LoginInitWork that no piece holds.
        private void OnUserLogin(UserLoginMessage msg)
        {
            LoginInitWork(msg);
        }
    }
}
