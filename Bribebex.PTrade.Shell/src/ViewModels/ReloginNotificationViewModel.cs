/*
 * Shows a relogin prompt that counts down from 30 and rewrites its message whenever the count
 * changes. It closes with DialogResult true when the user confirms or the count reaches zero, and
 * false when the user cancels. A one-second timer, started by the constructor, drives the count,
 * and both close paths stop that timer first.
 */
using System.Timers;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Shell.Common;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class ReloginNotificationViewModel : Plugin
    {
        private System.Timers.Timer time;

        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public string MessageInfo
        {
            get { return GetValue<string>(() => MessageInfo); }
            set { SetValue(() => MessageInfo, value); }
        }

        public string ErrorInfo
        {
            get { return GetValue<string>(() => ErrorInfo); }
            set { SetValue(() => ErrorInfo, value); }
        }

        public int CountDown
        {
            get { return GetValue<int>(() => CountDown); }
            // The callback rebuilds MessageInfo from the new count, so each decrement refreshes
            // the displayed text.
            set { SetValue(() => CountDown, value, ()=>MessageInfo=string.Format(StaticRes.微服务等待登录,CountDown)); }
        }

        public ReloginNotificationViewModel()
        {
            CountDown = 30 ;
            // The message is also formatted here from the starting count, so the text is set
            // before the first tick.
            MessageInfo = string.Format(StaticRes.微服务等待登录, CountDown);
            // The countdown starts at construction, not when the dialog is shown.
            CountTimer();
        }


        public ICommand OKCommnad
        {
            get { return new DelegateCommand(OKCommnadExecute); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }


        private void OKCommnadExecute()
        {
            // Stopping first keeps later ticks from decrementing the count once the dialog has
            // closed.
            time.Stop();
            DialogResult = true;
            TryClose();
        }

        public void OnCancel()
        {
            time.Stop();
            DialogResult = false;
            TryClose();
        }


        private void CountTimer()
        {
            time = new System.Timers.Timer();
            time.Interval = 1000;
            time.Elapsed += time_Elapsed;
            time.Start();
        }


        private void time_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Starting from 30, the thirtieth tick brings the count to 0 and takes the confirm
            // path, so a timeout counts as acceptance.
            this.CountDown--;
            if (this.CountDown == 0)
            {
                OKCommnadExecute();
            }
        }
    }
}
