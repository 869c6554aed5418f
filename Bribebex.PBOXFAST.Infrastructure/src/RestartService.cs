using System;
using System.Diagnostics;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class RestartService
    {
        public void Restart()
        {
            string fileName = Process.GetCurrentProcess().MainModule.FileName;
            new Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
                }
            }.Start();
            System.Windows.Application.Current.Shutdown();
        }

        public void Restart(SecuUser user)
        {
            string mainModule = Process.GetCurrentProcess().MainModule.FileName;
            Process p = new Process();
            p.StartInfo.FileName = mainModule;
            string addFix = SettingService.Read<bool>("IsSeatNoLogin") ? "--seatno" : "";
            bool useTlogin = SettingService.Read<bool>("SysApp.UseTLogon");
            if (useTlogin)
            {
                p.StartInfo.Arguments = string.Format("autologin {0} {1}", user.FundAccount, user.Password);
            }
            else
            {
                p.StartInfo.Arguments = string.Format("autologin {0} {1} {2}", user.FundAccount, user.Password, addFix);
            }
            p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            p.Start();
            Execute.OnUIThread(delegate()
            {
                System.Windows.Application.Current.Shutdown();
            });
        }
    }
}
