/*
 * View model holding one EnableCopy flag, read and written through the base class GetValue and
 * SetValue helpers.
 */
using Bribebex.WPF.Core;

namespace CopySettings
{
    class CopyOptionsViewModel : BindableBase
    {
        public bool EnableCopy
        {
            get
            {
                return base.GetValue<bool>(() => this.EnableCopy);
            }
            set
            {
                base.SetValue<bool>(() => this.EnableCopy, value);
            }
        }
    }
}
