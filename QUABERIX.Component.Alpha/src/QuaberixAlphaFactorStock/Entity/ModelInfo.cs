/*
 * A bindable model entry implementing TBase. Its integer ID, integer ParentID and string Name are
 * all read and written through the inherited GetValue and SetValue helpers, keyed by a lambda
 * naming each property.
 */
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class ModelInfo : ViewModelBase, TBase
    {
        public int ID
        {
            get
                => GetValue<int>(() => ID);
            set
                => SetValue<int>(() => ID, value);
        }

        public int ParentID
        {
            get
                => GetValue<int>(() => ParentID);
            set
                => SetValue<int>(() => ParentID, value);
        }

        public string Name
        {
            get
                => GetValue<string>(() => Name);
            set
                => SetValue<string>(() => Name, value);
        }
    }
}
