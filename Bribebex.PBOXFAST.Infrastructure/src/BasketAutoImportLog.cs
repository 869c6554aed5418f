/*
 * Holds one log entry as six string values: time, trade unit, type, level, detail and information.
 * Each value is read and written through the base class's GetValue and SetValue, with a lambda
 * that names the property.
 */
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class BasketAutoImportLog : BindableBase
    {
        public string Time
        {
            // The lambda must name this same property, and the other five properties follow the
            // same pattern.
            get { return GetValue(() => Time); }
            set { SetValue(() => Time, value); }
        }

        public string TradeUnit
        {
            get { return GetValue(() => TradeUnit); }
            set { SetValue(() => TradeUnit, value); }
        }

        public string Type
        {
            get { return GetValue(() => Type); }
            set { SetValue(() => Type, value); }
        }

        public string Level
        {
            get { return GetValue(() => Level); }
            set { SetValue(() => Level, value); }
        }

        public string Detail
        {
            get { return GetValue(() => Detail); }
            set { SetValue(() => Detail, value); }
        }

        public string Information
        {
            get { return GetValue(() => Information); }
            set { SetValue(() => Information, value); }
        }

    }
}
