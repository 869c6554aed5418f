/*
 * Gives a concrete, nongeneric type for an ordered list of Interactivity triggers.
 */
namespace Bribebex.WPF.Core
{
    using System.Collections.ObjectModel;
    using System.Windows.Interactivity;

    public class CustomTriggerCollection : Collection<TriggerBase>
    {
    }
}
