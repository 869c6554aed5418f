/*
 * Bindable holder for a named on/off flag with a description. Each value is stored through the
 * BindableBase GetValue/SetValue pair, and no setter passes a callback.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    using System;
    using Bribebex.WPF.Core;

    public class Field : BindableBase
    {
        public string Name
        {
            get
            {
                return this.GetValue<string>(() => this.Name);
            }
            set
            {
                this.SetValue<string>(() => this.Name, value, (Action) null);
            }
        }

        /// <summary>
        /// A plain bool, so the flag has no third "unset" state.
        /// </summary>
        public bool Value
        {
            get
            {
                return this.GetValue<bool>(() => this.Value);
            }
            set
            {
                this.SetValue<bool>(() => this.Value, value, (Action) null);
            }
        }

        /// <summary>
        /// Free text kept apart from Name, so the display text can change without changing Name.
        /// </summary>
        public string Description
        {
            get
            {
                return this.GetValue<string>(() => this.Description);
            }
            set
            {
                this.SetValue<string>(() => this.Description, value, (Action) null);
            }
        }

        public Field()
        {
        }
    }
}
