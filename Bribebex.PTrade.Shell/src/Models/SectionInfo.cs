/*
 * Pairs a section number with its display name, which the doc comments say come from the trade
 * API. Both go through BindableBase GetValue and SetValue, keyed by each property's own lambda.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models {
    /// <summary>
    /// 服务器信息
    /// 该信息都通过交易api得到
    /// </summary>
    public class SectionInfo : BindableBase {
        /// <summary>
        /// 选择编号
        /// 如期权用150
        /// </summary>
        public string SectionNo {
            get { return base.GetValue(() => SectionNo); }
            set { base.SetValue(() => SectionNo, value); }
        }

        /// <summary>
        /// 选择
        /// 如期权的沪
        /// </summary>
        public string SectionName {
            get { return base.GetValue(() => SectionName); }
            set { base.SetValue(() => SectionName, value); }
        }
    }
}
