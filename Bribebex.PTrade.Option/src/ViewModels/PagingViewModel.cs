using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.WPF.Controls.Commoms
{
    /// <summary>
    /// A plug-in that shows a query one page at a time (023's option profit-and-loss queries): the
    /// page index counts from 0, a new page index or the query command asks the page again, and the
    /// page list follows the page count.
    /// </summary>
    public abstract class PagingViewModel<T> : Plugin
    {
        protected PagingViewModel()
        {
            PageSize = 20;
            ItemsSource = new ObservableCollection<T>();
            PageIndexes = new List<int>();
        }

        public ObservableCollection<T> ItemsSource
        {
            get { return GetValue(() => ItemsSource); }
            set { SetValue(() => ItemsSource, value); }
        }

        public int PageIndex
        {
            get { return GetValue(() => PageIndex); }
            set { SetValue(() => PageIndex, value, () => { var _ = QueryData(); }); }
        }

        public int PageSize
        {
            get { return GetValue(() => PageSize); }
            set { SetValue(() => PageSize, value); }
        }

        public int PageCount
        {
            get { return GetValue(() => PageCount); }
            set { SetValue(() => PageCount, value, PageCountChanged); }
        }

        public List<int> PageIndexes
        {
            get { return GetValue(() => PageIndexes); }
            set { SetValue(() => PageIndexes, value); }
        }

        /// <summary>Asks the first page again.</summary>
        public ICommand QueryCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    if (PageIndex != 0)
                        PageIndex = 0;
                    else
                        await QueryData();
                });
            }
        }

        public override void OnOpened()
        {
            var _ = QueryData();
        }

        /// <summary>Fills ItemsSource with the page PageIndex and sets PageCount.</summary>
        public virtual Task QueryData()
        {
            return Task.CompletedTask;
        }

        public virtual void PageCountChanged()
        {
        }
    }
}
