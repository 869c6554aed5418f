using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Bribebex.Core;
using Bribebex.WPF.Core;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// Responsible for bootstrapping the application; configuring the IoC container.
    /// </summary>
    public abstract class BootstrapperBase
    {
        /// <summary>
        /// Creates an instance of the bootstrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BootstrapperBase()
        {
            // Runs during construction, before a derived constructor body, so overrides of
            // SelectAssemblies, Configure and the resolvers see derived fields not yet
            // initialised.
            Start();
        }

        /// <summary>
        /// 准备应用程序，注册应用程序的异常及生命周期事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PrepareApplication()
        {
            //处理应用程序域未经处理的异常
            AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;

            //应用程序处理UI线程异常
            System.Windows.Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
            // Handlers attach to Application.Current, so the bootstrapper must be created after
            // the Application and before Startup fires, or OnStartup is missed.
            System.Windows.Application.Current.Startup += OnStartup;
            System.Windows.Application.Current.Exit += OnExit;
            System.Windows.Application.Current.Activated += OnActivated;
            System.Windows.Application.Current.Deactivated += OnDeactivated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            OnUnhandledException(e.Exception);
            // Marking it handled keeps WPF from tearing down, though OnUnhandledException ends the
            // process anyway.
            e.Handled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception, in which case null is passed on.
            OnUnhandledException(e.ExceptionObject as Exception);
        }

        /// <summary>
        ///处理程序启动，一般用于控制启动参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
            DisplayRootView(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnExit(object sender, System.EventArgs e)
        {
            // Ends the process with the exit code the application set.
            System.Environment.Exit(e is ExitEventArgs ? ((ExitEventArgs)e).ApplicationExitCode : 0);
        }

        /// <summary>
        /// 可以实现新的启动窗体或应用程序的激活
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnActivated(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// 可以终止一个非阻塞窗体或应用程序的主要进程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDeactivated(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// 应用程序未处理异常的统一入口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnUnhandledException(Exception e)
        {
            MessageBox.Error(e.Message, Resource.SomethingWrong);
            // Every unhandled exception ends the process with exit code 0 once the message box
            // closes.
            Environment.Exit(0);
        }

        /// <summary>
        ///扫描程序集；派生添加对特定的类型映射配置。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Configure()
        {

        }

        /// <summary>
        /// 选择程序集；派生类可以添加扩展的程序集。
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        /// <summary>
        /// 定义IOC容器中获取实例化对象的转发方法
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual object GetInstance(Type service, string key)
        {
            // Default resolution ignores the key and needs a public parameterless constructor on a
            // concrete type.
            return Activator.CreateInstance(service);
        }

        /// <summary>
        /// Called to retieve all instances of a service.
        /// </summary>
        /// <param name="service">The service to locate.</param>
        /// <returns>The located services.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            // Default returns exactly one new instance, never an empty or larger set.
            return new[] { Activator.CreateInstance(service) };
        }

        /// <summary>
        /// 定义IOC容器中构建实例化对象的方法
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void BuildUp(object instance)
        {

        }

        /// <summary>
        /// 根据启动参数不同展示当前WPF需要的第一个窗体
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void DisplayRootView(StartupEventArgs e)
        {
            IBoot boot = IoC.Get<IBoot>();

            //获取Boot启动参数
            var args = e.Args.Select(x => x.ToLower());
            // Arguments are lower-cased first, so "-DCS" matches and the operator number
            // arrives lower-cased too; the password keeps its original case.
            if (args.Contains("-dcs"))
            {
                // With -dcs present, both "workingno:" and "password:" entries are expected; a
                // missing "workingno:" gives null and Split then throws, a missing password stays
                // null. The password keeps everything after the first colon, e.g. "password:ab:c"
                // yields "ab:c".
                string workingNoDicition = args.FirstOrDefault(o => o.Contains("workingno:"));
                string passwordDicition = e.Args.FirstOrDefault(o => o.ToLower().Contains("password:"));

                boot.OperatorNo = workingNoDicition.Split(':')[1];
                boot.Password = passwordDicition == null ? null : passwordDicition.Split(new[] { ':' }, 2)[1];

                boot.IsReLogin = true;
                boot.IsFirst = true;
            }

            // The root view is always the IBoot resolved above, auto-login or not.
            var windowManager = new WindowManager();
            windowManager.ShowWindow(boot);
        }

        /// <summary>
        /// 初始化IOC容器、扫描程序集、准备应用程序和各种配置；
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Start()
        {
            // Cleared before refilling so only the assemblies chosen by SelectAssemblies are
            // registered.
            AssemblySource.Instance.Clear();
            AssemblySource.Instance.AddRange(SelectAssemblies());

            PrepareApplication();
            Configure();

            // Resolvers are installed after Configure, so IoC.Get inside Configure still hits the
            // throwing placeholders.
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }
    }
}
