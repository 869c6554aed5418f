/*
 * Describes one shortcut with an id, type, key and value. It can compare itself to another
 * shortcut, copy itself and convert itself to a ConfigItem.
 */
using System;
using Bribebex.Core;

namespace Bribebex.PTrade.Core
{
    public interface IShortcut
    {
        object Source { get; set; }
        int Id { get; set; }
        string Type { get; set; }
        string Key { get; set; }
        string Value { get; set; }
        bool IsSameTo(IShortcut shortcut);
        ConfigItem ChangeToConfigItem();
        IShortcut Copy();
    }
}
