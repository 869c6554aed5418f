/*
 * Holds layout state as two string-keyed dictionaries, one for the view and one for its view
 * model, both created empty.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Core {
    public class LayoutInfo {
        public LayoutInfo() {
            ViewSettings = new Dictionary<string, object>();
            ViewModelSettings = new Dictionary<string, object>();
        }

        public Dictionary<string, object> ViewSettings { get; set; }
        public Dictionary<string, object> ViewModelSettings { get; set; }
    }
}
