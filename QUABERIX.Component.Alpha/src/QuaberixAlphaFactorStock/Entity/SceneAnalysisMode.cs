/*
 * A bindable row for one scene-analysis entry, holding Name, Rise and Fall text plus a row
 * visibility value. The constructor sets RowVisiblity to Visible, so every new row starts shown. A
 * caller hides a row by assigning Collapsed or Hidden.
 */
using TORREBEX.WPF.Core;
using System.Windows;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class SceneAnalysisMode : ViewModelBase, TBase
    {
        public SceneAnalysisMode()
        {
            RowVisiblity = Visibility.Visible;
        }
        /// <summary>
        /// ID is a plain auto-property outside the base-class store, so setting it does not go
        /// through SetValue as Name, Rise, Fall and RowVisiblity do.
        /// </summary>
        public int ID{get;set;}

        public string Name
        {
            get
                => GetValue<string>(() => Name);
            set
                => SetValue<string>(() => Name, value);
        }
        public string Rise
        {
            get
                => GetValue<string>(() => Rise);
            set
                => SetValue<string>(() => Rise, value);
        }
        public string Fall
        {
            get
                => GetValue<string>(() => Fall);
            set
                => SetValue<string>(() => Fall, value);
        }
        public Visibility RowVisiblity
        {
            get
                => GetValue<Visibility>(() => RowVisiblity);
            set
                => SetValue<Visibility>(() => RowVisiblity, value);
        }
    }
}
