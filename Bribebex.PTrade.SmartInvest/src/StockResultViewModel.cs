/*
 * Holds one stock result entry as six properties: a check flag, stock code, stock name, time,
 * creation time and model ID. No property has its own backing field. Each getter and setter passes
 * a lambda naming that same property to the base class GetValue or SetValue, so every value is
 * stored and read through ViewModelBase.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using TORREBEX.WPF.Core;
    using System.Runtime.CompilerServices;

    public class StockResultViewModel : ViewModelBase
    {
        public bool IsChecked
        {
            // NoInlining keeps this accessor a separate method call that the JIT will not fold
            // into its callers; every accessor in the class carries the same attribute.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The lambda serves as the key for this property; the getter and setter must name
                // the same property, or they would address different stored values.
                return base.GetValue<bool>(() => this.IsChecked);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<bool>(() => this.IsChecked, value);
            }
        }

        /// <summary>
        /// The setters here do no null or format checks, so any string, including null, passes
        /// straight to the base class.
        /// </summary>
        public string StockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => this.StockCode);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => this.StockCode, value);
            }
        }

        public string StockName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => this.StockName);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => this.StockName, value);
            }
        }

        /// <summary>
        /// Time and CreateTime are plain strings, so this class enforces no date format and does no
        /// parsing.
        /// </summary>
        public string Time
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => this.Time);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => this.Time, value);
            }
        }

        public string CreateTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => this.CreateTime);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => this.CreateTime, value);
            }
        }


        public string ModelID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => this.ModelID);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => this.ModelID, value);
            }
        }
    }
}
