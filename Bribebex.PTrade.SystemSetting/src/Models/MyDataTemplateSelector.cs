/*
 * A DataTemplateSelector subclass with no members, keeping the base selection behaviour.
 */
#region using

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Bribebex.PTrade.SystemSetting.Models
{
    public class MyDataTemplateSelector : DataTemplateSelector
    {
    }
}
