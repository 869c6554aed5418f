/*
 * Defines the query plugin used by the day-trade module: on construction it calls
 * UpdateGroup(134), subscribes to DayTradeHelper.ServiceSwitch and reads DayTradeHelper.Instance
 * into DayTradeService. Each time ServiceSwitch is raised, DayTradeService is re-read from
 * DayTradeHelper.Instance for as long as the plugin is still alive. PluginType and PluginId have
 * private setters, so SetPluginInfo is the only way outside code can change them. The layout
 * methods are virtual placeholders that subclasses may override.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    using System;
    using Bribebex.PTrade.Core;

    public class DayTradeQueryPlugin : QueryPlugin, IDayTradeQueryPlugin
    {
        public DayTradeQueryPlugin()
        {
            this.UpdateGroup(134);
            // Subscribe before the first read so a switch raised after construction is picked up;
            // the handler holds the plugin weakly and removes itself once the plugin is collected.
            DayTradeQueryPlugin.SubscribeServiceSwitch(this);
            // Sets DayTradeService at construction, so it has a value before any switch is raised.
            this.UpdateDayTradeService();
        }

        public DayTradeService DayTradeService
        {
            get
            {
                // Stored through the base GetValue/SetValue keyed by the property expression; the
                // private setter means only UpdateDayTradeService writes it.
                return this.GetValue<DayTradeService>(() => this.DayTradeService);
            }
            private set
            {
                this.SetValue<DayTradeService>(() => this.DayTradeService, value, (Action) null);
            }
        }

        public bool IsSingle
        {
            get
            {
                // Always true for this plugin.
                return true;
            }
        }

        public int PluginId
        {
            get
            {
                return this.GetValue<int>(() => this.PluginId);
            }
            private set
            {
                this.SetValue<int>(() => this.PluginId, value, (Action) null);
            }
        }

        public DayTradePluginType PluginType
        {
            get
            {
                return this.GetValue<DayTradePluginType>(() => this.PluginType);
            }
            private set
            {
                this.SetValue<DayTradePluginType>(() => this.PluginType, value, (Action) null);
            }
        }

        private void UpdateDayTradeService()
        {
            this.DayTradeService = DayTradeHelper.Instance;
        }

        private static void SubscribeServiceSwitch(DayTradeQueryPlugin plugin)
        {
            // A WeakReference is used because ServiceSwitch is static and would otherwise keep
            // every plugin reachable for the life of the process.
            WeakReference weak = new WeakReference(plugin);
            // Declared as null first so the lambda can refer to its own delegate when it
            // unsubscribes itself.
            Action handler = null;
            handler = () =>
            {
                DayTradeQueryPlugin target = weak.Target as DayTradeQueryPlugin;
                if (target != null)
                {
                    target.UpdateDayTradeService();
                }
                else
                {
                    // The handler is removed only on the first raise after the plugin is
                    // collected; until then it stays subscribed even though it does nothing
                    // useful.
                    DayTradeHelper.ServiceSwitch -= handler;
                }
            };
            DayTradeHelper.ServiceSwitch += handler;
        }

        /// <summary>
        /// Sets the type first and then the id, each through its private setter.
        /// </summary>
        public void SetPluginInfo(DayTradePluginType pluginType, int pluginId)
        {
            this.PluginType = pluginType;
            this.PluginId = pluginId;
        }

        public virtual LayoutInfo GetLayoutInfo()
        {
            // The default returns a new, empty LayoutInfo.
            return new LayoutInfo();
        }

        /// <summary>
        /// Does nothing by default, so whatever GetLayoutInfo returned is ignored unless a subclass
        /// overrides this method.
        /// </summary>
        public virtual void RestoreLayout(LayoutInfo layoutInfo)
        {
        }
    }
}
