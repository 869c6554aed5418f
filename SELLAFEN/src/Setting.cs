using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Newtonsoft.Json;

namespace SELLAFEN
{
    /// <summary>
    /// Base of the modules' parts (regions, settings, editors): properties are kept by name in a
    /// store and raise PropertyChanged; the object hangs below a container, which answers for
    /// accounts, the log, message boxes and the data service.
    /// </summary>
    public class Region : INotifyPropertyChanged, IContainer
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        [JsonIgnore]
        public dynamic Container { get; set; }

        IContainer IContainer.Container
        {
            get { return Container; }
        }

        public virtual void SetContainer(IContainer container)
        {
            Container = container;
        }

        public T GetValue<T>(Expression<Func<T>> property)
        {
            return GetValue<T>(GetName(property));
        }

        public T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            object value;
            lock (values)
            {
                if (values.TryGetValue(propertyName, out value))
                {
                    return (T)value;
                }
            }
            return default(T);
        }

        public void SetValue<T>(Expression<Func<T>> property, T value)
        {
            SetValue(value, GetName(property));
        }

        /// <summary>Settles the choice between the two forms above for a string value.</summary>
        public void SetValue(Expression<Func<string>> property, string value)
        {
            SetValue<string>(value, GetName(property));
        }

        public void SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            string name = propertyName;
            lock (values)
            {
                object old;
                if (values.TryGetValue(name, out old) && Equals(old, value))
                {
                    return;
                }
                values[name] = value;
            }
            OnPropertyChanged(name);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Checks the values before Save writes them; true when they may be saved.</summary>
        public virtual bool Validate()
        {
            return true;
        }

        public virtual void Save()
        {
        }

        /// <summary>Called when the module closes; the object lets go of what it subscribed to.</summary>
        public virtual void OnClosed()
        {
        }

        public virtual Account GetAccount(OptionGroupAccountType group)
        {
            return Container?.GetAccount(group);
        }

        public virtual string GetRootPath()
        {
            return Container?.GetRootPath();
        }

        [JsonIgnore]
        public virtual Log LogRegion
        {
            get { return Container?.LogRegion; }
        }

        [JsonIgnore]
        public virtual IMessageBoxAdapter MessageBox
        {
            get { return Container?.MessageBox; }
        }

        [JsonIgnore]
        public virtual IDataApi DataApi
        {
            get { return Container?.DataApi; }
        }

        private static string GetName<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }
    }

    /// <summary>A module's settings; they keep their values and their container as a region does.</summary>
    public class Setting : Region
    {
        /// <summary>Key of the template of the settings page shown now.</summary>
        [JsonIgnore]
        public object SelectedKey
        {
            get { return GetValue(() => SelectedKey); }
            set { SetValue(() => SelectedKey, value); }
        }
    }

    /// <summary>
    /// A dialog's editable content. OK checks and saves the values and closes the dialog with
    /// true; Cancel closes it with false.
    /// </summary>
    public class Editor : Setting, IDialogResult
    {
        /// <summary>Whether the editor changes an existing item rather than adding one.</summary>
        public bool IsModify
        {
            get { return GetValue(() => IsModify); }
            set { SetValue(() => IsModify, value); }
        }

        public Editor()
        {
            OKCommand = new EditorCommand(OnOK);
            CancelCommand = new EditorCommand(OnCancel);
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        [JsonIgnore]
        public ICommand OKCommand { get; private set; }

        [JsonIgnore]
        public ICommand CancelCommand { get; private set; }

        protected virtual void OnOK()
        {
            if (Validate())
            {
                Save();
                DialogResult = true;
            }
        }

        protected virtual void OnCancel()
        {
            DialogResult = false;
        }

        private class EditorCommand : ICommand
        {
            private readonly Action execute;

            public EditorCommand(Action execute)
            {
                this.execute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                execute();
            }
        }
    }

    /// <summary>What a module and its parts offer to the parts below them.</summary>
    public interface IContainer
    {
        IContainer Container { get; }

        Account GetAccount(OptionGroupAccountType group);

        string GetRootPath();

        Log LogRegion { get; }

        IMessageBoxAdapter MessageBox { get; }

        IDataApi DataApi { get; }
    }

    /// <summary>Content of a dialog window, told how the dialog was closed.</summary>
    public interface IDialogResult
    {
        bool? DialogResult { get; set; }
    }

    /// <summary>Shows message boxes for a module; the host program supplies it.</summary>
    public interface IMessageBoxAdapter
    {
        System.Windows.MessageBoxResult Show(string messageBoxText);

        System.Windows.MessageBoxResult Show(string messageBoxText, string caption);

        System.Windows.MessageBoxResult Show(string messageBoxText, string caption, System.Windows.MessageBoxButton button);

        System.Windows.MessageBoxResult Show(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon);
    }
}
