/*
 * Returns the snapshot's last traded price as the index value.
 */
namespace Bribebex.PBOXFAST.Strategy
{
    public class LastPrice : Index
    {
        public override object ProvideValue()
        {
            return Snapshot.LastPrice;
        }
    }
}
