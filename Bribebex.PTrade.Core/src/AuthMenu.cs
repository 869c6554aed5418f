/*
 * Holds one menu entry's id, accounts text, validity value and AuthLevel, each stored and read
 * through the base class's GetValue and SetValue, keyed by a lambda that names the property.
 */
using System;
using System.Windows;

namespace Bribebex.PTrade.Core
{
    public class AuthMenu : Bribebex.WPF.Core.BindableBase
    {
        public int MenuId
        {
            get
            { return base.GetValue(() => this.MenuId); }
            set
            { base.SetValue(() => this.MenuId, value, (Action)null); }
        }


        public string Accounts
        {
            get
            { return base.GetValue(() => this.Accounts); }
            set
            { base.SetValue(() => this.Accounts, value, (Action)null); }
        }


        /// <summary>
        /// ValidDate is an int rather than a DateTime, and nothing here checks its range.
        /// </summary>
        public int ValidDate
        {
            get
            { return base.GetValue(() => this.ValidDate); }
            set
            { base.SetValue(() => this.ValidDate, value, (Action)null); }
        }


        public AuthLevel AuthLevel
        {
            get
            { return base.GetValue(() => this.AuthLevel); }
            set
            { base.SetValue(() => this.AuthLevel, value, (Action)null); }
        }

    }
}
