/*
 * Holds a set of query plugins and tracks which one is current, so a host can switch between them.
 * The Select overloads find a panel by instance, title, type, or type and title; when nothing
 * matches, Current is left as it was. Group changes go to the base plugin first and then to every
 * held panel, so all of them share the same group id.
 */
namespace Bribebex.PTrade.Stock.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Bribebex.PTrade.Core;
    using System.Collections.ObjectModel;
    using Bribebex.PBOXFAST.Infrastructure;
    using System.ComponentModel.Composition;

    /// <summary>
    /// All four export names resolve to this class, and NonShared gives each import its own
    /// instance with its own Panels list.
    /// </summary>
    [Export("QueryGroupPanelViewModel", typeof(IPlugin))]
    [Export("QueryGroupPanel", typeof(IPlugin))]
    [Export("queryGroupPanel", typeof(IPlugin))]
    [Export(StringTable.QueryGroupPanel, typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryGroupPanelViewModel : Core.Plugin, IQueryGroupPanel
    {
        public QueryGroupPanelViewModel()
        {
            this.Panels = new ObservableCollection<IQueryPlugin>();
        }

        public ICollection<IQueryPlugin> Panels { get; private set; }

        public IQueryPlugin Current
        {
            get { return GetValue(() => this.Current); }
            set { SetValue(() => this.Current, value); }
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // Panels are updated in collection order after the base call, each with the same
            // groupId.
            foreach (var item in this.Panels)
                item.UpdateGroup(groupId);
        }

        /// <summary>
        /// 设置查询界面
        /// </summary>
        public void Select(IQueryPlugin panel)
        {
            // Unlike the lookup overloads, this assigns the argument as given, including null.
            this.Current = panel;
        }

        /// <summary>
        /// 根据表名设置查询界面
        /// </summary>
        public void Select(string title)
        {
            // Titles are compared with ordinal string equality; with duplicate titles the earliest
            // panel in Panels wins.
            var panel = this.Panels.FirstOrDefault(p => p.Title == title);
            if (panel != null)
                this.Current = panel;
        }

        /// <summary>
        /// 根据类型设置查询界面
        /// </summary>
        public void Select<T>() where T : IQueryPlugin
        {
            // OfType matches by runtime type, so a panel of a type derived from T also qualifies.
            var panel = this.Panels.OfType<T>().FirstOrDefault();
            if (panel != null) this.Current = panel;
        }

        /// <summary>
        /// 根据表名设置查询界面
        /// </summary>
        public void Select<T>(string title) where T : IQueryPlugin
        {
            var panel = this.Panels.OfType<T>().FirstOrDefault(p => p.Title == title);
            if (panel != null)
                this.Current = panel;
        }
    }
}
