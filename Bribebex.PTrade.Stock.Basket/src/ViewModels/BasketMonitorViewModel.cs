/*
 * Monitors and controls a Windows service named by ServiceName, and exposes its status and start
 * and stop commands to the view. On open it searches the installed services. If the service is
 * missing, it installs the service executable on a background task, and starts polling only when
 * that task neither faulted nor was cancelled. A one-second timer reads the real service status
 * into ServiceStatus and logs when it turns Running or Stopped. The start and stop commands show a
 * pending status at once, and a later poll replaces it with the service's actual status.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using System;
using System.ComponentModel.Composition;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("BasketMonitorViewModel", typeof(IPlugin))]
    public partial class BasketMonitorViewModel : ToolPlugin
    {
        #region 属性
        /// <summary>
        /// 篮子服务状态
        /// </summary> 
        public ServiceControllerStatus ServiceStatus
        {
            get { return GetValue(() => ServiceStatus); }
            set { SetValue(() => ServiceStatus, value); }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 启动服务
        /// </summary>
        public ICommand StartServiceCommand
        {
            // Each read of the property builds a new DelegateCommand around StartService.
            get { return new DelegateCommand(StartService); }
        }
        private void StartService()
        {
            // The pending status is set before the service is queried, so the next timer tick sees
            // a difference and overwrites it with whatever the service really reports.
            ServiceStatus = ServiceControllerStatus.StartPending;
            LogPlugin.AddLog("正在启动服务...", HSLogLevel.Info);
            using (ServiceController svc = new ServiceController(ServiceName))
            {
                // Start is called only from Stopped. In any other state nothing is sent, and the
                // pending value stays until the poller corrects it.
                if (svc.Status == ServiceControllerStatus.Stopped)
                    svc.Start();
            }
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        public ICommand StopServiceCommand
        {
            get { return new DelegateCommand(StopService); }
        }
        private void StopService()
        {
            ServiceStatus = ServiceControllerStatus.StopPending;
            LogPlugin.AddLog("正在关闭服务", HSLogLevel.Info);
            using (ServiceController svc = new ServiceController(ServiceName))
            {
                // Stop is sent only when the service is Running. Otherwise the StopPending value
                // is left for the poller to replace.
                if (svc.Status == ServiceControllerStatus.Running)
                    svc.Stop();
            }
        }
        /// <summary>
        /// 账户管理
        /// </summary>
        public ICommand AccountManageCommand
        {
            get { return new DelegateCommand(AccountManage); }
        }

        private void AccountManage()
        {
        }



        #endregion
        /// <summary>
        /// The method returns at the first await, so the view can open before installation has
        /// finished.
        /// </summary>
        public override async void OnOpened()
        {
            await InitializeAsync();
        }

        public override void OnClosed()
        {
            clock?.Dispose();
            clock = null;
            base.OnClosed();
        }

        private async Task InitializeAsync()
        {
            if (IsInstalled())
            {
                InitTimer();
                IsReady = true;
            }
            else
            {
                // ContinueWith hands every outcome to OnCompletedAsync, so a failure inside
                // Install is logged there instead of being thrown at this await.
                await Task.Run(new Action(Install)).ContinueWith(OnCompletedAsync);
            }
        }

        private bool IsInstalled()
        {
            //遍历所有服务
            foreach (ServiceController serviceSC in ServiceController.GetServices())
            {
                // This is an exact, case-sensitive match on the service name.
                if (serviceSC.ServiceName == ServiceName)
                {
                    return true;
                }
            }
            return false;
        }

        private void InstallService()
        {
            using (System.Configuration.Install.AssemblyInstaller AssemblyInstaller1 = new System.Configuration.Install.AssemblyInstaller())
            {
                AssemblyInstaller1.UseNewContext = true;
                AssemblyInstaller1.Path = @"taltevan.Stock.PBoxService.exe";
                System.Collections.Hashtable savedState = new System.Collections.Hashtable();
                // Commit uses the same savedState that Install filled in.
                AssemblyInstaller1.Install(savedState);
                AssemblyInstaller1.Commit(savedState);
            }
        }

        private Timer clock;

        private void InitTimer()
        {
            // Disposing any earlier timer stops a repeated initialisation from leaving two pollers
            // running.
            clock?.Dispose();
            clock = new Timer(1000) { AutoReset = true };
            clock.Elapsed += OnTimedEvent;
            clock.Start();
        }

        public BasketMonitorViewModel()
        {
        }

        #region 辅助方法
        private void Install()
        {
            LogPlugin.AddLog("检测到服务程序未安装，尝试安装中", HSLogLevel.Info);
            InstallService();
        }

        /// <summary>
        /// This runs as a continuation of the install task. Only the success branch starts polling
        /// and sets IsReady.
        /// </summary>
        private void OnCompletedAsync(Task obj)
        {
            if (obj.IsFaulted)
            {
                LogPlugin.AddLog("服务安装出错", HSLogLevel.Error);
                UcfContext.LogError(obj.Exception.ToFullString());
            }
            else if (obj.IsCanceled)
            {
                LogPlugin.AddLog("服务安装已被取消", HSLogLevel.Error);
            }
            else
            {
                InitTimer();
                IsReady = true;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread once a second. For example, a
        /// stored StartPending and a reported Running sets the property to Running and logs the
        /// start. A change to Paused updates the property without logging.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            var oldStatus = ServiceStatus;
            using (ServiceController svc = new ServiceController(ServiceName))
            {
                if (oldStatus != svc.Status)
                {
                    ServiceStatus = svc.Status;
                    if (ServiceStatus == ServiceControllerStatus.Running)
                        LogPlugin.AddLog("服务已启动。", HSLogLevel.Info);
                    else if(ServiceStatus == ServiceControllerStatus.Stopped)
                        LogPlugin.AddLog("服务已关闭。", HSLogLevel.Info);
                }
            }
        }
        #endregion

    }
}
