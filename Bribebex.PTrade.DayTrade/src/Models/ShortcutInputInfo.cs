/*
 * Holds the result of parsing one shortcut input: whether it is valid, a Handicap and an optional
 * amount. All setters are private, so state changes only through Set or Clear. Clear returns the
 * object to the same state a fresh instance has.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    using Bribebex.PTrade.Core;

    public class ShortcutInputInfo
    {
        /// <summary>
        /// The cast value 1 is used as the Handicap default, both in the constructor and in Clear.
        /// </summary>
        private const Handicap DefaultHandicap = (Handicap) 1;

        private bool isValid;
        private Handicap handicap;
        private int? amount;

        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
            private set
            {
                this.isValid = value;
            }
        }

        public Handicap Handicap
        {
            get
            {
                return this.handicap;
            }
            private set
            {
                this.handicap = value;
            }
        }

        public int? Amount
        {
            get
            {
                return this.amount;
            }
            private set
            {
                this.amount = value;
            }
        }

        /// <summary>
        /// Takes the amount as object. Null becomes "no amount"; any other value goes through
        /// ObjectHelper.CastTo&lt;int&gt; with 0 as its second argument, and the result is wrapped,
        /// so a non-null input always gives Amount a value.
        /// </summary>
        public void Set(bool isValid, Handicap handicap, object amount)
        {
            this.IsValid = isValid;
            this.Handicap = handicap;
            this.Amount = amount == null ? new int?() : new int?(Bribebex.Core.ObjectHelper.CastTo<int>(amount, 0));
        }

        public void Clear()
        {
            // Resets all three members to match a new instance: invalid, the default Handicap and
            // no amount.
            this.IsValid = false;
            this.Handicap = DefaultHandicap;
            this.Amount = new int?();
        }

        public ShortcutInputInfo()
        {
            // isValid and amount keep their language defaults, false and null, so only handicap
            // needs setting here.
            this.handicap = DefaultHandicap;
        }
    }
}
