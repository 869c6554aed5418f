/*
 * Keeps an observable list of basis monitor items behind a property read and written through the
 * inherited GetValue and SetValue helpers. The constructor fills it with an empty collection, and
 * the add and remove methods change that collection in place.
 */
using System.Collections.ObjectModel;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class BasisMonitor : Region
    {
        /// <summary>
        /// 基差监视器列表
        /// </summary>
        public ObservableCollection<BasisMonitorItem> BasisMonitorItems
        {
            get { return GetValue<ObservableCollection<BasisMonitorItem>>(() => BasisMonitorItems); }
            set { SetValue(() => BasisMonitorItems, value); }
        }

        /// <summary>
        /// 添加基差监视器
        /// </summary>
        public void AddBasisMonitorItem(BasisMonitorItem basisMonitorItem)
        {
            // Changing the list in place raises CollectionChanged rather than a property change;
            // Add does not reject duplicates.
            BasisMonitorItems.Add(basisMonitorItem);
        }

        /// <summary>
        /// 移除基差监视器
        /// </summary>
        public void RemoveBasisMonitorItem(BasisMonitorItem basisMonitorItem)
        {
            // Remove deletes only the first equal item and does nothing if the item is absent.
            BasisMonitorItems.Remove(basisMonitorItem);
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public BasisMonitor()
            : base()
        {
            // Created here so Add and Remove find a list, unless the setter is later given null.
            this.BasisMonitorItems = new ObservableCollection<BasisMonitorItem>();
        }

        /// <summary>
        /// 设置容器
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }

        /// <summary>
        /// 关闭时
        /// </summary>
        public override void OnClosed()
        {

        }
    }
}
