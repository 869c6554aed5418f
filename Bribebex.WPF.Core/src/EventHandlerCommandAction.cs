/*
 * Executes a command, with the trigger's parameter, when its trigger fires and the command's
 * CanExecute allows it. The command comes from the bound Command dependency property when that is
 * set. Otherwise it is looked up by reflection on the attached element, as a public instance
 * property whose name equals CommandName and whose type implements ICommand. CommandName is a
 * plain field guarded by the Freezable read and write preambles rather than a dependency property.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Bribebex.WPF.Core
{
    public class EventHandlerCommandAction : TriggerAction<DependencyObject>
    {
        private string _commandName;

        public string CommandName
        {
            get
            {
                ReadPreamble();
                return _commandName;
            }
            set
            {
                // Comparing through the getter skips WritePreamble and WritePostscript, and the
                // change notification they raise, when the value is unchanged.
                if (CommandName != value)
                {
                    WritePreamble();
                    _commandName = value;
                    WritePostscript();
                }
            }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventHandlerCommandAction));
        protected override void Invoke(object parameter)
        {
            if (AssociatedObject != null)
            {
                var command = GetCommand();
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
        }
        private ICommand GetCommand()
        {
            ICommand command = null;
            if (Command != null)
            {
                command = Command;
            }
            else if (AssociatedObject != null)
            {
                foreach (var item in AssociatedObject.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    // Matching is case-sensitive, a null CommandName matches nothing, and if
                    // several properties matched the loop would keep the last one.
                    if (typeof(ICommand).IsAssignableFrom(item.PropertyType) && string.Equals(item.Name, CommandName, StringComparison.Ordinal))
                    {
                        command = (ICommand)item.GetValue(AssociatedObject, null);
                    }
                }
            }

            // Null when neither source yields a command, which Invoke treats as doing nothing.
            return command;
        }
    }
}
