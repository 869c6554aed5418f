/*
 * Tree node for displaying packets, holding either a named value or a named group of children.
 * IsCollection marks a group whose children are list rows.
 */
using System.Collections.Generic;

namespace Bribebex.Debug
{
    [System.Serializable]
    public class PacketItem
    {
        public PacketItem()
        {
            Items = new List<PacketItem>();
            IsCollection = false;
        }

        public bool IsCollection { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public List<PacketItem> Items { get; private set; }

        /// <summary>
        /// Adds a leaf child; names are not checked, so duplicates are kept.
        /// </summary>
        public void AddItem(string name, object value)
        {
            var o = new PacketItem { Name = name, Value = value };
            Items.Add(o);
        }

        public void AddItem(PacketItem item)
        {
            Items.Add(item);
        }
    }
}
