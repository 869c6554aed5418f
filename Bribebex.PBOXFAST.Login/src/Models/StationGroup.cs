/*
 * Groups stations under a name and ties the group's default flag to its members. Setting the group
 * as default marks its first station as default, and clearing the flag clears it on every station
 * in the group.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    /// <summary>
    /// 站点分组
    /// </summary>
    public class StationGroup : BindableBase
    {
        /// <summary>
        /// 分组名称
        /// </summary>
        public string GroupName
        {
            get { return this.GetValue(() => this.GroupName); }
            set { this.SetValue(() => this.GroupName, value); }
        }

        /// <summary>
        /// 站点集合
        /// </summary>
        public ObservableCollection<Station> Stations
        {
            get { return this.GetValue(() => this.Stations); }
            set { this.SetValue(() => this.Stations, value); }
        }

        /// <summary>
        /// 是否是默认连接
        /// </summary>
        public bool IsDefault
        {
            get { return this.GetValue(() => this.IsDefault); }
            set
            {
                // The change runs in the callback given to SetValue, which reads IsDefault back.
                // ToList takes a snapshot before the walk over Stations, and an empty group leaves
                // nothing to mark. Turning the flag on does not clear other stations, so an
                // earlier default in the group stays set.
                this.SetValue(() => this.IsDefault, value, () =>
                {
                    if (this.IsDefault == true)
                    {
                        var first = this.Stations.ToList().FirstOrDefault();
                        if (first != null)
                            first.IsDefault = true;
                    }
                    else
                    {
                        this.Stations.ToList().ForEach(c => c.IsDefault = false);
                    }
                });
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public StationGroup()
        {
            // Stations starts empty rather than null because the IsDefault callback calls ToList
            // on it, which would throw on null.
            this.Stations = new ObservableCollection<Station>();
        }
    }
}
