/*
 * Names one strategy fork and holds its tree items. Id and ForkName are plain auto-properties. The
 * item collection is created in the constructor as an ObservableCollection, which raises change
 * events as items are added or removed.
 */
using TORREBEX.WPF.Core;
using System.Collections.ObjectModel;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class StrategyForkModel : ViewModelBase
    {
        public string Id { get; set; }
        public string ForkName { get; set; }
        public ObservableCollection<AlphaTreeItem> AlphaStrategyForkTVSource { get; set; }
        public StrategyForkModel()
        {
            AlphaStrategyForkTVSource = new ObservableCollection<AlphaTreeItem>();
        }
    }
}
