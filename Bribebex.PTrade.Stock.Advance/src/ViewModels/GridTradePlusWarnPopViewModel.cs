/*
 * Collects grid-trade warning messages and shows them in one reusable pop-up window. The
 * subscription only queues each message. A background task started in the constructor drains the
 * queue and passes each message to the UI thread, where its info is appended to WarnInfos. The
 * window is shown once per batch: IsWarning stays set until the user closes it, so later messages
 * only grow the list.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class GridTradePlusWarnPopViewModel : Plugin
    {
        public ObservableCollection<GridTradePlusWarnInfo> WarnInfos
        {
            get { return GetValue(() => WarnInfos); }
            set { SetValue(() => WarnInfos, value); }
        }

        /// <summary>
        /// True while the window is displayed, so it is not shown again for each new message.
        /// </summary>
        bool IsWarning = false;

        public GridTradePlusWarnPopViewModel()
        {
            warnMessageobsQueue = new BlockingCollection<GridTradePlusWarnMessage>();

            WarnInfos = new ObservableCollection<GridTradePlusWarnInfo>();

            HandleWarnMessage();
            SubscribeMessage<GridTradePlusWarnMessage>(handlWarnMessages);
        }

        private void HandleWarnMessage()
        {
            // Runs for the life of the object, because the queue is never marked complete, and the
            // task is not awaited.
            Task task = Task.Run(processWarnMessage);
        }

        private void HandleWarnMessage(GridTradePlusWarnMessage msg)
        {            
            Execute.OnUIThread(() =>
            {
                GridTradePlusWarnInfo info = msg.Info as GridTradePlusWarnInfo;
                WarnInfos.Add(info);
                if (IsWarning) return;
                IsWarning = true;

                this.WindowManager.ShowWindow(this);
            });
        }

        public override bool CanClose()
        {
            IsWarning = false;
            HideWindow();
            WarnInfos.Clear();
            // Returning false refuses the close, which keeps this view alive so the same window
            // can be shown again for the next batch.
            return false;
        }

        // hide only, we will reuse this window
        public void HideWindow()
        {
            Window win = this.View as Window;
            if (win != null)
                win.Hide();
        }
        BlockingCollection<GridTradePlusWarnMessage> warnMessageobsQueue;
        private void handlWarnMessages(GridTradePlusWarnMessage msg)
        {
            warnMessageobsQueue.Add(msg);
        }

        private void processWarnMessage()
        {
            foreach (var msg in warnMessageobsQueue.GetConsumingEnumerable())
            {
                try
                {
                    HandleWarnMessage(msg);
                }
                catch (Exception ex)
                {
                    UcfContext.LogError(ex.ToFullString());
                }
            }
        }
    }
}
