/*
 * Bindable model for a docked item: an id fixed at construction, either a new GUID string or a
 * supplied value, plus model, title and selection state.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.WPF.Controls
{
    public class DockItem : BindableBase
    {
        public DockItem()
        {
            Id = Guid.NewGuid().ToString();
        }

        public DockItem(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
        public object Model { get; set; }
        public string Title { get; set; }
		public bool IsSelected {get; set;}
    }
}
