/*
 * Holds balance figures for one key: quantity, buy balance, sell balance, spread and fee. Key,
 * BuyBalance and SellBalance are properties, while quantity, spread and fee are read and written
 * through Get/Set method pairs. Clone copies all six values into a new instance, so a caller can
 * keep or change a copy without touching the original.
 */
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace Trading
{
  internal class BalanceSnapshot
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string key;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double quantity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double buyBalance;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double spread;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double fee;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double sellBalance;
    public string Key
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. key;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. key=value;
      }
    }

    /// <summary>
    /// Quantity has no property, so callers must use GetQuantity and SetQuantity.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public double GetQuantity()
    {
      return this. quantity;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public void SetQuantity(double e)
    {
      this. quantity=e;
    }

    public double BuyBalance
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. buyBalance;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. buyBalance=value;
      }
    }

    /// <summary>
    /// Spread and fee follow the same method-pair pattern as quantity.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public double GetSpread()
    {
      return this. spread;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public void SetSpread(double e)
    {
      this. spread=e;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public double GetFee()
    {
      return this. fee;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public void SetFee(double e)
    {
      this. fee=e;
    }

    public double SellBalance
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this. sellBalance;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this. sellBalance=value;
      }
    }

    /// <summary>
    /// All the fields are doubles or a string. A string cannot be changed, so a later change to the
    /// clone never shows up in the original, and a change to the original never shows up in the
    /// clone.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BalanceSnapshot Clone()
    {
      BalanceSnapshot snapshot;
      snapshot =new BalanceSnapshot();
      snapshot.Key=this.Key;
      snapshot.SetQuantity(this.GetQuantity());
      snapshot.BuyBalance=this.BuyBalance;
      snapshot.SellBalance=this.SellBalance;
      snapshot.SetSpread(this.GetSpread());
      snapshot.SetFee(this.GetFee());
      return snapshot;
    }

    /// <summary>
    /// A new snapshot starts with a null Key and every amount set to 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BalanceSnapshot(){
    }
  }
}
