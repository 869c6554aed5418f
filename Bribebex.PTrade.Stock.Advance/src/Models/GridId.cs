/*
 * Identifies one grid level of a trade by trade id and grid index, converting to and from the text
 * "id:index"; equality and hashing compare both parts.
 */
namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class GridId
    {
        public string TradeId { get; set; }

        public int GridIndex { get; set; }

        public static explicit operator GridId(string jsonString)
        {
            // For "T1:3" this gives TradeId "T1" and GridIndex 3; text without a colon or with a
            // non-integer index throws.
            var t = jsonString.Split(':');
            return new GridId() {TradeId = t[0], GridIndex = int.Parse(t[1])};
        }

        public override string ToString()
        {
            return $"{TradeId}:{GridIndex}";
        }


        public override int GetHashCode()
        {
            return $"{TradeId}:{GridIndex}".GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is GridId g)
            {
                return this.TradeId == g.TradeId && this.GridIndex == g.GridIndex;
            }

            return false;
        }
    }
}
