/*
 * Holds two change-notifying lists of PortInfo rows, A and B, which are read and written through
 * GetValue and SetValue keyed by the property expression.
 */
namespace SELLAFEN.CrossFutureArbitrage
{
    using QUABERIX.Core;
    using System.Collections.ObjectModel;

    public class PortDetail : Setting
    {
        public ObservableCollection<PortInfo> APortDetail
        {
            get
            {
                return GetValue(() => APortDetail);
            }
            set
            {
                SetValue(() => APortDetail, value);
            }
        }

        public ObservableCollection<PortInfo> BPortDetail
        {
            get
            {
                return GetValue(() => BPortDetail);
            }
            set
            {
                SetValue(() => BPortDetail, value);
            }
        }
    }
}
