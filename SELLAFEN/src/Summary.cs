using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Input;
using Newtonsoft.Json;

namespace SELLAFEN
{
    /// <summary>A dialog's content that sums up a list: on SummaryCommand the owner's StartSummary turns the list into the table shown.</summary>
    public class Summary<T> : Region
    {
        public Summary()
        {
            SummaryCommand = new SummaryRun(this);
        }

        public IList<T> OriginalDataSource { get; set; }

        /// <summary>Makes the summary table of the list.</summary>
        public event Func<IList<T>, DataView> StartSummary;

        public DataView Result
        {
            get { return GetValue(() => Result); }
            set { SetValue(() => Result, value); }
        }

        [JsonIgnore]
        public ICommand SummaryCommand { get; private set; }

        /// <summary>Sums up the list through StartSummary; the table stays empty when no one sums up.</summary>
        public void Run()
        {
            Result = StartSummary?.Invoke(OriginalDataSource ?? new List<T>());
        }

        private class SummaryRun : ICommand
        {
            private readonly Summary<T> owner;

            public SummaryRun(Summary<T> owner)
            {
                this.owner = owner;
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
                owner.Run();
            }
        }
    }
}
