/*
 * Base for one wizard step: Show marks the step current, Cancel and Submit clear that flag, and
 * Valid accepts by default. Only IsCurrent raises change notification; Wizzard and StepName are
 * plain properties that nothing in this class reads.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public abstract class Step : Plugin, IStep
    {
        public IWizzard Wizzard
        {
            get;
            set;
        }

        public string StepName
        {
            get;
            set;
        }

        public bool IsCurrent
        {
            get
            {
                return GetValue(() => IsCurrent);
            }
            set
            {
                SetValue(() => IsCurrent, value);
            }
        }

        public virtual void Show()
        {
            IsCurrent = true;
        }

        public virtual void Cancel()
        {
            IsCurrent = false;
        }

        public virtual void Submit()
        {
            IsCurrent = false;
        }
        public virtual bool Valid()
        {
            return true;
        }
    }
}
