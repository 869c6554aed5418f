/*
 * Builds a MEF composition container from the assemblies loaded in the app domain and answers
 * service lookups from it. The static constructor first loads every DLL in the program folder.
 * Configure then filters the domain's assemblies by name prefix, keeps those that have parts, and
 * creates the container. GetInstance, GetAllInstances and BuildUp all read that container, so they
 * rely on Configure having run first. OnStartup adds an event aggregator before anything else
 * starts, and unhandled exceptions other than task cancellations are appended to a log file, one
 * file per day.
 */
namespace Bribebex.PTrade
{
    using System.Collections.Generic;
    using System;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.WPF.Core;
    using Bribebex.TradeApi;
    using System.Threading.Tasks;

    public class Bootstrapper : BootstrapperBase
    {
        /// <summary>
        /// Null until Configure assigns it, so any lookup made before Configure fails with a
        /// NullReferenceException.
        /// </summary>
        CompositionContainer container;
        /// <summary>
        /// Holds the Windows folder and both common program files folders, resolved once per
        /// process in the static constructor.
        /// </summary>
        static readonly List<string> systemFolders;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Configure()
        {
            // Assemblies are enumerated once, here, so an assembly loaded after Configure never
            // reaches the catalog. HasParts makes each catalog discover its parts while the
            // aggregate is being built.
            this.container = new CompositionContainer(new AggregateCatalog(this.SelectAssemblies().Select(x => new AssemblyCatalog(x)).Where(HasParts)));
            // The container is assigned before the base configuration runs.
            base.Configure();
        }

        /// <summary>
        /// Only assemblies with parts are composed; one whose types fail to load is left out, so
        /// one broken plug-in does not stop the start.
        /// </summary>
        static bool HasParts(AssemblyCatalog catalog)
        {
            try
            {
                return catalog.Parts.Any();
            }
            catch (ReflectionTypeLoadException)
            {
                // Only type-load failures are swallowed; any other exception from part discovery
                // still escapes Configure.
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // FullName begins with the simple name, so each test is a prefix match. For example,
            // "DevExpress.Xpf.Core.v14.2" also drops "DevExpress.Xpf.Core.v14.2.Extensions",
            // "Microsoft" drops every assembly whose name starts with that word, and "Xn" drops
            // any name starting with those two letters.
            return
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                where !assembly.FullName.StartsWith("Bribebex.WPF.Core")
                    && !assembly.FullName.StartsWith("DevCode.WPF.Core")
                    && !assembly.FullName.StartsWith("DevCode.Infrastructure")
                    && !assembly.FullName.StartsWith("DevExpress.Xpf.Core.v14.2")
                    && !assembly.FullName.StartsWith("DevExpress.Xpf.Themes.DeepBlue.v14.2")
                    && !assembly.FullName.StartsWith("DevExpress.Xpf.Themes.Office2010Blue.v14.2")
                    && !assembly.FullName.StartsWith("DevExpress.Xpf.Printing")
                    && !assembly.FullName.StartsWith("DevExpress.Printing")
                    && !assembly.FullName.StartsWith("DevExpress.Xpf.LayoutControl")
                    && !assembly.FullName.StartsWith("DevExpress.Xpf.Grid")
                    && !assembly.FullName.StartsWith("DevExpress.Xpf.Docking")
                    && !assembly.FullName.StartsWith("TORREBEX.WPF.WebBrowser")
                    && !assembly.FullName.StartsWith("PBOXFAST.WPF.Core")
                    && !assembly.FullName.StartsWith("PiXeLPLUS.WPF.Core")
                    && !assembly.FullName.StartsWith("Sheng.WPF.Core")
                    && !assembly.FullName.StartsWith("WPFLocalizeExtension")
                    && !assembly.FullName.StartsWith("Microsoft")
                    && !assembly.FullName.StartsWith("TORREBEX.WPF.Core")
                    && !assembly.FullName.StartsWith("TORREBEX.Pretran.Service")
                    && !(assembly.FullName.StartsWith("YJModule.") && assembly.FullName.EndsWith(".Dynamic"))
                    && !assembly.FullName.StartsWith("Xn")
                select assembly;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override object GetInstance(Type service, string key)
        {
            object result;
            // This applies only to an unkeyed IBoot request; a caller that passes a key gets
            // exactly that contract.
            if (string.IsNullOrEmpty(key) && service == typeof(IBoot))
            {
                // The login view is the IBoot export that the "Boot" setting names, as when the shell adds a user.
                key = SettingService.Read<string>("Boot");
            }
            // With no key, the first export whose contract name matches the service type wins;
            // if several parts export it, which one comes first depends on catalog order. A key is
            // the contract name of an export, such as a plug-in's.
            string contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(service) : key;
            // GetExportedValues builds every matching export before the first one is taken, so
            // with several exporters all of them are created. With none it returns an empty set,
            // and FirstOrDefault gives null.
            object export = this.container.GetExportedValues<object>(contract).FirstOrDefault();
            // The base lookup is reached only when the container has no export under that
            // contract.
            result = ((export != null) ? export : base.GetInstance(service, key));
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // Unlike GetInstance, this has no fallback to the base class; when nothing is exported
            // it returns an empty sequence.
            return this.container.GetExportedValues<object>(AttributedModelServices.GetContractName(service));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void BuildUp(object instance)
        {
            try
            {
                // Imports are set once, and later recomposition is not tracked for this instance.
                this.container.SatisfyImportsOnce(instance);
            }
            catch (Exception e)
            {
                // The failure is logged and not rethrown, so the instance may be left with some
                // imports unset.
                this.LogUnhandledException(e);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // Made here, on the UI thread with its dispatcher running, so that events published
            // for the UI thread reach it.
            this.container.ComposeExportedValue<IEventAggregator>(new EventAggregator());
            // Runs after the aggregator is in the container, so parts created during this load can
            // import IEventAggregator. It also runs before the base startup.
            IoC.Get<IGlobal>().Load();
            base.OnStartup(sender, e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DisplayRootView(StartupEventArgs e)
        {
            base.DisplayRootView(e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnExit(object sender, EventArgs e)
        {
            base.OnExit(sender, e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnDeactivated(object sender, EventArgs e)
        {
            base.OnDeactivated(sender, e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnUnhandledException(Exception e)
        {
            // Only TaskCanceledException and its subclasses are ignored; an
            // OperationCanceledException of another kind is still logged.
            if (e is TaskCanceledException)
            {
                return;
            }
            this.LogUnhandledException(e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool LogUnhandledException(Exception e)
        {
            // Writes to a "UE" folder under the common log folder, in a file named "UE_" followed
            // by the date as yyyyMMdd. Each entry starts with a "yyyyMMdd HH:mm:ss " timestamp. An
            // exception thrown while writing escapes to the caller, including the catch block in
            // BuildUp.
            File.AppendAllText(Bribebex.PBOXFAST.Infrastructure.Runtime.RuntimeInstance.PlatformConfig.GetRuntimeCommonLogFolder("").PushDirectory("UE").CheckIfOrCreateDirectoryExist() + "UE_" + DateTime.Now.ToString("yyyyMMdd") + ".txt", DateTime.Now.ToString("yyyyMMdd HH:mm:ss ") + e.ToString().AppendLine("\r\n"));
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Bootstrapper()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Bootstrapper()
        {
            // The plug-in parts beside the program are loaded before Configure, which composes
            // only loaded assemblies; one that fails to load is left out and the start goes on.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    // A native DLL makes GetAssemblyName throw; the empty catch skips it, along
                    // with any other file that fails.
                    Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (Exception)
                {
                }
            }
            // Filled only after the plug-in loading loop has finished.
            systemFolders = new List<string>
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86)
            };
        }
    }
}
