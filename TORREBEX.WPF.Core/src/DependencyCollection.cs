using System;
using System.Windows;

namespace TORREBEX.WPF.Core
{
    /// <summary>
    /// A collection of dependency objects that XAML can fill and that passes on its inheritance
    /// context, so bindings in its items work.
    /// </summary>
    public class DependencyCollection<T> : FreezableCollection<T> where T : DependencyObject
    {
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Turns an event's arguments (and the command parameter) into what an event-to-command
    /// binding hands its command.
    /// </summary>
    public interface IEventArgsConverter
    {
        object Convert(object value, object parameter);
    }
}
