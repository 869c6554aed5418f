/*
 * Collects market warnings: each message is comma-separated text parsed into a
 * MarketWarnNotificationInfo and added to NotificationInfos, which is cleared when a prompt
 * arrives while isClose is set.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.PTrade.Shell.Models;
using System;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class MarketWarnNotificationViewModel: NotificationViewModel
    {
        public MarketWarnNotificationViewModel()
            : base(0)
        {
            NotificationInfos = new ObservableCollection<MarketWarnNotificationInfo>();
        }

        public ObservableCollection<MarketWarnNotificationInfo> NotificationInfos
        {
            get { return GetValue(() => NotificationInfos); }
            set { SetValue(() => NotificationInfos, value); }
        }

        protected override void HandlePromptMessage(PromptMessage promptMessage)
        {
            if (isClose)
            {
                // A prompt after closing starts a fresh list before the base handles it.
                NotificationInfos.Clear();
            }
            base.HandlePromptMessage(promptMessage);
        }

        protected override void HandleMessage(object message)
        {
            string[] msg = message.ToString().Split(',');
            // Needs at least four fields, code, name, exchange and text; extra fields are ignored
            // and shorter messages are dropped.
            if (msg.Length >= 4)
            {
                var warn = new MarketWarnNotificationInfo
                {
                    StockCode = msg[0],
                    StockName = msg[1],
                    ExchangeType = msg[2],
                    WarnInfo = msg[3]
                };

                // Index 0 keeps the newest warning first.
                NotificationInfos.Insert(0, warn);
            }
        }
    }
}
