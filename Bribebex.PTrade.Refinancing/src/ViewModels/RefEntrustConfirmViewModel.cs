/*
 * Adds four refinancing values to the entrust confirmation plugin: mode, term, business code and
 * base rate. Each is kept in the base class's value store through GetValue and SetValue, keyed by
 * the property expression.
 */
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    public partial class RefEntrustConfirmViewModel : EntrustConfirmPlugin
    {
        public string RefpreapplyMode
        {
            get { return GetValue(() => RefpreapplyMode); }
            set { SetValue(() => RefpreapplyMode, value); }
        }

        public int RefTerm
        {
            get { return GetValue(() => RefTerm); }
            set { SetValue(() => RefTerm, value); }
        }

        public string RefbusiCode
        {
            get { return GetValue(() => RefbusiCode); }
            set { SetValue(() => RefbusiCode, value); }
        }
        public double RefbaseRate
        {
            get { return GetValue(() => RefbaseRate); }
            set { SetValue(() => RefbaseRate, value); }
        }
    }
}
