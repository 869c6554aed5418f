/*
 * Wraps a parameterless action, plus an optional predicate that decides whether it may run, as a
 * WPF ICommand; the command parameter is ignored throughout.
 */
using System;
using System.Windows.Input;
namespace Commands
{
	class DelegateCommand : ICommand
	{
		readonly Action execute;
		readonly Func<bool> canExecute;

		public event EventHandler CanExecuteChanged;

		public DelegateCommand(Action execute, Func<bool> canExecute = null)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		public void Execute(object parameter)
		{
			execute();
		}

		public bool CanExecute(object parameter)
		{
			return canExecute == null || canExecute();
		}

		/// <summary>
		/// Callers must invoke this themselves whenever the predicate's answer may have changed.
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, new EventArgs());
		}
	}
}
