/*
 * Holds two string-keyed PortInfo maps, one labelled A and one labelled B, both read and written
 * through the inherited GetValue and SetValue helpers.
 */
using SELLAFEN.DataCenter;
using QUABERIX.Common.Models;
using System.Collections.Generic;
using System.Windows;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class MonitorDetail : Setting
    {
        public Dictionary<string, PortInfo> APortDetail
        {
            get { return GetValue(() => APortDetail); }
            set { SetValue(() => APortDetail, value); }
        }

        public Dictionary<string, PortInfo> BPortDetail
        {
            get { return GetValue(() => BPortDetail); }
            set { SetValue(() => BPortDetail, value); }
        }

        public MonitorDetail()
        {
            // Both maps start empty so entries can be added at once; assigning either property
            // swaps in a whole new dictionary rather than merging.
            APortDetail = new Dictionary<string, PortInfo>();
            BPortDetail = new Dictionary<string, PortInfo>();
        }
    }
}
