/*
 * Backs a floating plugin window. When the window closes, the wrapped LazyPlugin moves from the
 * container's floating items back into its docked plugins and is selected again, so Container must
 * be set first.
 */
using System.Collections.Generic;
using Bribebex.PTrade.Core;
using System.Windows;

namespace Bribebex.PTrade.PluginContainer.ViewModels
{
    public class FloatPluginViewModel : Plugin
    {
        private IPluginContainer _container;

        public IPluginContainer Container
        {
            get { return _container; }
            set { _container = value; }
        }

        public LazyPlugin Plugin
        {
            get { return GetValue<LazyPlugin>(() => Plugin); }
            set { this.SetValue(() => Plugin, value); }
        }

        public override void OnClosed()
        {
            this.Container.FloatItems.Remove(this.Plugin);
            this.Container.Plugins.Add(this.Plugin);
            // Clearing the selection first makes the next assignment a change from null, even if
            // this plugin was already selected.
            this.Container.AttemptSelectedPlugin = null;
            this.Container.AttemptSelectedPlugin = this.Plugin;
        }
    }
}
