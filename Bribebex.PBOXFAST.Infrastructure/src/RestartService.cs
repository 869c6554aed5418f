/*
 * Relaunches the running executable and then shuts the current WPF application down. The
 * parameterless overload only starts a new copy. The overload that takes a SecuUser adds an
 * autologin argument with the user's fund account and writes the password to the child's standard
 * input.
 */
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
            // addFix is used only when SysApp.UseTLogon is off. When IsSeatNoLogin is false it is
            // empty, which gives arguments such as "autologin 123 ".
            string addFix = SettingService.Read<bool>("IsSeatNoLogin") ? "--seatno" : "";
            bool useTlogin = SettingService.Read<bool>("SysApp.UseTLogon");
            if (useTlogin)
            {
                p.StartInfo.Arguments = string.Format("autologin {0}", user.FundAccount);
            }
            else
            {
                p.StartInfo.Arguments = string.Format("autologin {0} {1}", user.FundAccount, addFix);
            }
            p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The password goes to the new process through its standard input, not its command line.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.Start();
            p.StandardInput.WriteLine(user.Password);
            // Closing the stream ends the child's input after the single password line.
            p.StandardInput.Close();
            // Here Shutdown is handed to Execute.OnUIThread, while the parameterless overload
            // calls it directly.
            Execute.OnUIThread(delegate()
            {
                System.Windows.Application.Current.Shutdown();
            });
        }
    }
}
