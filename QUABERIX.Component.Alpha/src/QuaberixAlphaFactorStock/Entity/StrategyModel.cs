/*
 * Extends StrategyModelBase with a bindable area map, a selection flag, a data-ownership label and
 * a company id. All four are held through the inherited GetValue and SetValue helpers.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class StrategyModel : StrategyModelBase
    {
        /// <summary>
        /// Assigning a new dictionary goes through SetValue, but adding entries to the existing one
        /// does not, because the setter is never called.
        /// </summary>
        public Dictionary<string, string> AreasSource
        {
            get
                => GetValue<Dictionary<string, string>>(() => AreasSource);
            set
                => SetValue<Dictionary<string, string>>(() => AreasSource, value);
        }

        public bool IsSelected
        {
            get
                => GetValue<bool>(() => IsSelected);
            set
                => SetValue<bool>(() => IsSelected, value);
        }

        public string DataBelong
        {
            get
                => GetValue<string>(() => DataBelong);
            set
                => SetValue<string>(() => DataBelong, value);
        }

        public string CompanyID
        {
            get
                => GetValue<string>(() => CompanyID);
            set
                => SetValue<string>(() => CompanyID, value);
        }

        public StrategyModel()
        {
            // Gives each instance an empty map, so lookups do not hit null unless a caller later
            // assigns null.
            AreasSource = new Dictionary<string, string>();
        }
    }
}
