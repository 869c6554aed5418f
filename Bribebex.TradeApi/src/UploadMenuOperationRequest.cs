/*
 * Holds a list of MenuOperationInfo items for an upload request, created empty in the constructor
 * so callers can add items without a null check.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi {

    public class UploadMenuOperationRequest : Request {

        private List<MenuOperationInfo> menuOperationInfos;

        public UploadMenuOperationRequest(IUser user) : base(user) {
            this.MenuOperationInfos = new List<MenuOperationInfo>();
        }

        public List<MenuOperationInfo> MenuOperationInfos {
            get {
                return this.menuOperationInfos;
            }
            // Accepts any list, including null, and replaces the one made in the constructor.
            set {
                this.menuOperationInfos = value;
            }
        }
    }
}
