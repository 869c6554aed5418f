/*
 * A view model that gathers several query panels and shows them together as one tool. The
 * constructor resolves a position panel, a capital panel, a capital-flow panel and a margin-asset
 * panel from IoC, each by a string key that DESHelper decodes at run time. After composition,
 * OnImportsSatisfied sets their titles. OnOpened then fills the Plugins collection in a fixed
 * order, and adds the margin-asset panel only when the global context reports credit rights.
 * RefreshCommand refreshes whichever panel is held in Plugin, and does nothing when Plugin is
 * null.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using Models;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using Bribebex.WPF.Core;

    /// <summary>
    /// NonShared makes MEF build a new instance for each request, so each instance resolves its own
    /// panel objects in the constructor.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("MulAccountQueryViewModel", typeof(IPlugin))]
    public class MulAccountQueryViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MulAccountQueryViewModel()
        {
            // The position panel's key is decoded into a local variable, and the other keys are
            // decoded inline; each decoded string is only used as an IoC lookup key.
            string left = DESHelper.DESPplDecode("angPuUhoFtQ2DQ95a3bnJQ==");

            // Plugins starts empty here so that OnOpened can decide which panels it holds.
            this.Plugins = new ObservableCollection<IPlugin>();
            this.QueryPosition = IoC.Get<IQueryPlugin>(left);
            this.QueryCapital = IoC.Get<IQueryPlugin>(DESHelper.DESPplDecode("/FszZyU4D7kTulS4mUPclw=="));
            this.QueryCapitalFlow = IoC.Get<IQueryPlugin>(DESHelper.DESPplDecode("ojC2GtRsqHoBsG3WPM2TIw=="));
            this.MulAccountQueryMarginAsset = IoC.Get<IPlugin>(DESHelper.DESPplDecode("7WT1ur62RppT/nto+muvqw=="));
            // Only the position panel has ShowRefresh set to false; the other panels keep their
            // own setting.
            this.QueryPosition.ShowRefresh = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // The base class handles opening first; the panels are added only after it returns.
            base.OnOpened();
            // Plugins starts empty and is filled only here, so the order of these Add calls is the
            // order of the panels. A second call to OnOpened adds nothing, as the panels are there.
            if (this.Plugins.Contains(this.QueryPosition)) return;
            this.Plugins.Add(this.QueryPosition);
            this.Plugins.Add(this.QueryCapital);
            this.Plugins.Add(this.QueryCapitalFlow);
            // The margin-asset panel is always resolved and titled, but it is only displayed when
            // HasCreditRight is true, and it always comes last.
            if (base.Global.HasCreditRight)
            {
                this.Plugins.Add(this.MulAccountQueryMarginAsset);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnImportsSatisfied()
        {
            // The titles are set here, after composition, so they replace any title the resolved
            // plugins set in their own constructors.
            this.QueryPosition.Title = DESHelper.DESPplDecode("bVeBfLpkYvDvR5EKWJLDIw==");
            this.QueryCapital.Title = DESHelper.DESPplDecode("U7sJ8zXQm6VT53ZMvJb8FQ==");
            this.QueryCapitalFlow.Title = DESHelper.DESPplDecode("WkFmjQSrYhZ3BgXN+f06wQ==");
            this.MulAccountQueryMarginAsset.Title = DESHelper.DESPplDecode("5xJI3T+XvdEb+iZkpgTW6w==");
        }

        public List<MulAccountInfo> AccountInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Every property here stores its value through the base GetValue and SetValue,
                // keyed by the lambda expression, so each lambda must name the property it belongs
                // to.
                return base.GetValue<List<MulAccountInfo>>(() => this.AccountInfos);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<List<MulAccountInfo>>(() => this.AccountInfos, value);
            }
        }

        public IPlugin MulAccountQueryMarginAsset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<IPlugin>(() => this.MulAccountQueryMarginAsset);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IPlugin>(() => this.MulAccountQueryMarginAsset, value);
            }
        }

        public IQueryPlugin QueryCapital
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<IQueryPlugin>(() => this.QueryCapital);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IQueryPlugin>(() => this.QueryCapital, value);
            }
        }

        public IQueryPlugin QueryCapitalFlow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<IQueryPlugin>(() => this.QueryCapitalFlow);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IQueryPlugin>(() => this.QueryCapitalFlow, value);
            }
        }

        public ObservableCollection<IPlugin> Plugins
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<ObservableCollection<IPlugin>>(() => this.Plugins);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<ObservableCollection<IPlugin>>(() => this.Plugins, value);
            }
        }

        public IQueryPlugin QueryPosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<IQueryPlugin>(() => this.QueryPosition);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IQueryPlugin>(() => this.QueryPosition, value);
            }
        }

        /// <summary>
        /// Plugin is separate from Plugins and is never assigned in this class; it is the single
        /// panel that RefreshCommand acts on.
        /// </summary>
        public IQueryPlugin Plugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<IQueryPlugin>(() => this.Plugin);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IQueryPlugin>(() => this.Plugin, value);
            }
        }

        public ICommand RefreshCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read of RefreshCommand builds a new AsyncCommand, and the command reads
                // Plugin only when it runs, so it uses whatever panel is held at that moment.
                return new AsyncCommand(async () =>
                {
                    if (Plugin != null)
                        await Plugin.OnRefresh();
                });
            }
        }
    }
}
