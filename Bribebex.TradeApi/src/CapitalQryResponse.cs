/*
 * Holds the result of a capital query as one settable object per account: identity strings, many
 * double amounts, a char flag and a few strings, with no logic of its own. Most properties store
 * their value through the base class's GetValue and SetValue, passing a lambda that names the
 * property itself, so the base class owns that storage and whatever it does on a set. A handful of
 * properties read and write private fields instead, and three trailing ones are auto-properties,
 * so setting those bypasses the base class. Callers fill the object by setting properties in any
 * order, and no value is derived from another.
 */
namespace Bribebex.TradeApi
{
  using System;
  using System.Linq.Expressions;
  using Bribebex.WPF.Core;
  
  /// <summary>
  /// Implementing IResponse lets this class be used wherever that interface is expected, and
  /// inheriting BindableBase supplies the GetValue and SetValue storage that the expression-backed
  /// properties rely on.
  /// </summary>
  public class CapitalQryResponse : BindableBase, IResponse
  {
    /// <summary>
    /// These are backing fields for the properties that do not go through the base class. As
    /// ordinary instance fields they start at 0.0 (and '\0' for the char), and only their own
    /// property setters change them.
    /// </summary>
    private double hkEnableBalance;
    private double cashAsset;
    private char assetProp;
    private double uncomeBalance;
    private double repoBalance;
    
    public string FundAccount
    {
      get
      {
        // The getter passes a lambda that refers back to this same property. The base class uses
        // it to identify the slot rather than evaluating it, since evaluating it would re-enter
        // this getter.
        return base.GetValue<string>(() => this.FundAccount);
      }

      set
      {
        // When copying this pattern to a new property, the lambda in both accessors must name the
        // new property. Otherwise the value is stored under, and read back from, another
        // property's slot.
        base.SetValue<string>(() => this.FundAccount, value);
      }
    }
    
    public string ClientName
    {
      get
      {
        return base.GetValue<string>(() => this.ClientName);
      }

      set
      {
        base.SetValue<string>(() => this.ClientName, value);
      }
    }
    
    public string MoneyType
    {
      get
      {
        return base.GetValue<string>(() => this.MoneyType);
      }

      set
      {
        base.SetValue<string>(() => this.MoneyType, value);
      }
    }
    
    /// <summary>
    /// Amounts in this class are double, so values such as 0.1 are held as binary approximations:
    /// adding 0.1 and 0.2 gives 0.30000000000000004, which matters when comparing balances for
    /// equality or formatting them.
    /// </summary>
    public double CurrentBalance
    {
      get
      {
        return base.GetValue<double>(() => this.CurrentBalance);
      }

      set
      {
        base.SetValue<double>(() => this.CurrentBalance, value);
      }
    }
    
    public double EnableBalance
    {
      get
      {
        return base.GetValue<double>(() => this.EnableBalance);
      }

      set
      {
        base.SetValue<double>(() => this.EnableBalance, value);
      }
    }
    
    public double FetchBalance
    {
      get
      {
        return base.GetValue<double>(() => this.FetchBalance);
      }

      set
      {
        base.SetValue<double>(() => this.FetchBalance, value);
      }
    }
    
    public double EnableOutBalance
    {
      get
      {
        return base.GetValue<double>(() => this.EnableOutBalance);
      }

      set
      {
        base.SetValue<double>(() => this.EnableOutBalance, value);
      }
    }
    
    /// <summary>
    /// FrozenBalance is stored as given. The class keeps no relation between FrozenBalance,
    /// UnFrozenBalance, BusinessFrozenBalance and T2FrozenBalance, so changing one leaves the
    /// others as they were.
    /// </summary>
    public double FrozenBalance
    {
      get
      {
        return base.GetValue<double>(() => this.FrozenBalance);
      }

      set
      {
        base.SetValue<double>(() => this.FrozenBalance, value);
      }
    }

    /// <summary>
    /// Unlike its neighbours, HkEnableBalance reads and writes its private field directly, so a set
    /// here skips SetValue. Anything that depends on SetValue being called will not run for this
    /// property.
    /// </summary>
    public double HkEnableBalance
    {
      get
      {
        return this.hkEnableBalance;
      }
      
      set
      {
        this.hkEnableBalance = value;
      }
    }
    
    public double FundBalance
    {
      get
      {
        return base.GetValue<double>(() => this.FundBalance);
      }

      set
      {
        base.SetValue<double>(() => this.FundBalance, value);
      }
    }
    
    public double BeginBalance
    {
      get
      {
        return base.GetValue<double>(() => this.BeginBalance);
      }

      set
      {
        base.SetValue<double>(() => this.BeginBalance, value);
      }
    }

    public double FetchCash
    {
      get
      {
        return base.GetValue<double>(() => this.FetchCash);
      }

      set
      {
        base.SetValue<double>(() => this.FetchCash, value);
      }
    }

    public double MarketValue
    {
      get
      {
        return base.GetValue<double>(() => this.MarketValue);
      }

      set
      {
        base.SetValue<double>(() => this.MarketValue, value);
      }
    }

    /// <summary>
    /// CashAsset follows the same direct-field pattern as HkEnableBalance, so setting it does not
    /// pass through SetValue either.
    /// </summary>
    public double CashAsset
    {
      get
      {
        return this.cashAsset;
      }
      
      set
      {
        this.cashAsset = value;
      }
    }
    
    public double BusinessFrozenBalance
    {
      get
      {
        return base.GetValue<double>(() => this.BusinessFrozenBalance);
      }

      set
      {
        base.SetValue<double>(() => this.BusinessFrozenBalance, value);
      }
    }
    
    public double ExchangeBalance
    {
      get
      {
        return base.GetValue<double>(() => this.ExchangeBalance);
      }

      set
      {
        base.SetValue<double>(() => this.ExchangeBalance, value);
      }
    }
    
    /// <summary>
    /// The T0, T1, T2 and T3 enable balances are separate stored values. None is computed from
    /// EnableBalance or from the others, so a caller must set each one it needs.
    /// </summary>
    public double EnableBalanceT1
    {
      get
      {
        return base.GetValue<double>(() => this.EnableBalanceT1);
      }

      set
      {
        base.SetValue<double>(() => this.EnableBalanceT1, value);
      }
    }
    
    public double DebitBalance
    {
      get
      {
        return base.GetValue<double>(() => this.DebitBalance);
      }

      set
      {
        base.SetValue<double>(() => this.DebitBalance, value);
      }
    }
    
    public double CsfcSloBalance
    {
      get
      {
        return base.GetValue<double>(() => this.CsfcSloBalance);
      }

      set
      {
        base.SetValue<double>(() => this.CsfcSloBalance, value);
      }
    }
    
    public double UnFrozenBalance
    {
      get
      {
        return base.GetValue<double>(() => this.UnFrozenBalance);
      }

      set
      {
        base.SetValue<double>(() => this.UnFrozenBalance, value);
      }
    }
    
    public double EntrustBuyBalance
    {
      get
      {
        return base.GetValue<double>(() => this.EntrustBuyBalance);
      }

      set
      {
        base.SetValue<double>(() => this.EntrustBuyBalance, value);
      }
    }
    
    public double FinCompactBalance
    {
      get
      {
        return base.GetValue<double>(() => this.FinCompactBalance);
      }

      set
      {
        base.SetValue<double>(() => this.FinCompactBalance, value);
      }
    }
    
    public double SloCompactBalance
    {
      get
      {
        return base.GetValue<double>(() => this.SloCompactBalance);
      }

      set
      {
        base.SetValue<double>(() => this.SloCompactBalance, value);
      }
    }
    
    public double SloSellBalance
    {
      get
      {
        return base.GetValue<double>(() => this.SloSellBalance);
      }

      set
      {
        base.SetValue<double>(() => this.SloSellBalance, value);
      }
    }

    /// <summary>
    /// AssetProp holds a single char in a plain field. An object whose AssetProp was never set
    /// reports '\0' rather than a printable character, so checks against letter codes need to allow
    /// for that default.
    /// </summary>
    public char AssetProp
    {
      get
      {
        return this.assetProp;
      }
      
      set
      {
        this.assetProp = value;
      }
    }
    
    public double FrozenBailBalance
    {
      get
      {
        return base.GetValue<double>(() => this.FrozenBailBalance);
      }

      set
      {
        base.SetValue<double>(() => this.FrozenBailBalance, value);
      }
    }
    
    public double EnableBailBalance
    {
      get
      {
        return base.GetValue<double>(() => this.EnableBailBalance);
      }

      set
      {
        base.SetValue<double>(() => this.EnableBailBalance, value);
      }
    }
    
    public double ClearBalance
    {
      get
      {
        return base.GetValue<double>(() => this.ClearBalance);
      }

      set
      {
        base.SetValue<double>(() => this.ClearBalance, value);
      }
    }

    /// <summary>
    /// UncomeBalance, and RepoBalance just below, also use plain fields and bypass SetValue.
    /// HtsMiniUncomeBalance further down is a separate expression-backed value, and setting one
    /// does not touch the other.
    /// </summary>
    public double UncomeBalance
    {
      get
      {
        return this.uncomeBalance;
      }
      
      set
      {
        this.uncomeBalance = value;
      }
    }
    
    public double RepoBalance
    {
      get
      {
        return this.repoBalance;
      }
      
      set
      {
        this.repoBalance = value;
      }
    }
    
    public double T2FrozenBalance
    {
      get
      {
        return base.GetValue<double>(() => this.T2FrozenBalance);
      }

      set
      {
        base.SetValue<double>(() => this.T2FrozenBalance, value);
      }
    }
    
    public double T2EnableBalance
    {
      get
      {
        return base.GetValue<double>(() => this.T2EnableBalance);
      }

      set
      {
        base.SetValue<double>(() => this.T2EnableBalance, value);
      }
    }
    
    public double DebtAmt
    {
      get
      {
        return base.GetValue<double>(() => this.DebtAmt);
      }

      set
      {
        base.SetValue<double>(() => this.DebtAmt, value);
      }
    }
    
    public double CreditQuota
    {
      get
      {
        return base.GetValue<double>(() => this.CreditQuota);
      }

      set
      {
        base.SetValue<double>(() => this.CreditQuota, value);
      }
    }
    
    public double CreditQuotaAvl
    {
      get
      {
        return base.GetValue<double>(() => this.CreditQuotaAvl);
      }

      set
      {
        base.SetValue<double>(() => this.CreditQuotaAvl, value);
      }
    }
    
    public double HtsMiniUncomeBalance
    {
      get
      {
        return base.GetValue<double>(() => this.HtsMiniUncomeBalance);
      }

      set
      {
        base.SetValue<double>(() => this.HtsMiniUncomeBalance, value);
      }
    }
    
    /// <summary>
    /// AssetBalance and NetAsset are stored as received rather than derived. Nothing here
    /// recomputes them from the component amounts, so if components are edited, these totals keep
    /// their old values.
    /// </summary>
    public double AssetBalance
    {
      get
      {
        return base.GetValue<double>(() => this.AssetBalance);
      }

      set
      {
        base.SetValue<double>(() => this.AssetBalance, value);
      }
    }
    
    public double CorrectBalance
    {
      get
      {
        return base.GetValue<double>(() => this.CorrectBalance);
      }

      set
      {
        base.SetValue<double>(() => this.CorrectBalance, value);
      }
    }
    
    public double OpfundMarketValue
    {
      get
      {
        return base.GetValue<double>(() => this.OpfundMarketValue);
      }

      set
      {
        base.SetValue<double>(() => this.OpfundMarketValue, value);
      }
    }
    
    public double DateProfit
    {
      get
      {
        return base.GetValue<double>(() => this.DateProfit);
      }

      set
      {
        base.SetValue<double>(() => this.DateProfit, value);
      }
    }
    
    public double NetAsset
    {
      get
      {
        return base.GetValue<double>(() => this.NetAsset);
      }

      set
      {
        base.SetValue<double>(() => this.NetAsset, value);
      }
    }
    
    public double UnclearProfit
    {
      get
      {
        return base.GetValue<double>(() => this.UnclearProfit);
      }

      set
      {
        base.SetValue<double>(() => this.UnclearProfit, value);
      }
    }
    
    public double DiluteUnclearProfit
    {
      get
      {
        return base.GetValue<double>(() => this.DiluteUnclearProfit);
      }

      set
      {
        base.SetValue<double>(() => this.DiluteUnclearProfit, value);
      }
    }
    
    public double ProdMarketValue
    {
      get
      {
        return base.GetValue<double>(() => this.ProdMarketValue);
      }

      set
      {
        base.SetValue<double>(() => this.ProdMarketValue, value);
      }
    }
    
    public double FundBuyAmount
    {
      get
      {
        return base.GetValue<double>(() => this.FundBuyAmount);
      }

      set
      {
        base.SetValue<double>(() => this.FundBuyAmount, value);
      }
    }
    
    public double FundBuyFee
    {
      get
      {
        return base.GetValue<double>(() => this.FundBuyFee);
      }

      set
      {
        base.SetValue<double>(() => this.FundBuyFee, value);
      }
    }
    
    public double FundSellAmount
    {
      get
      {
        return base.GetValue<double>(() => this.FundSellAmount);
      }

      set
      {
        base.SetValue<double>(() => this.FundSellAmount, value);
      }
    }
    
    public double FundSellFee
    {
      get
      {
        return base.GetValue<double>(() => this.FundSellFee);
      }

      set
      {
        base.SetValue<double>(() => this.FundSellFee, value);
      }
    }
    
    public double FundOrderDataCharges
    {
      get
      {
        return base.GetValue<double>(() => this.FundOrderDataCharges);
      }

      set
      {
        base.SetValue<double>(() => this.FundOrderDataCharges, value);
      }
    }
    
    public double FundCancelDataCharges
    {
      get
      {
        return base.GetValue<double>(() => this.FundCancelDataCharges);
      }

      set
      {
        base.SetValue<double>(() => this.FundCancelDataCharges, value);
      }
    }
    
    public double EnableBalanceT0
    {
      get
      {
        return base.GetValue<double>(() => this.EnableBalanceT0);
      }

      set
      {
        base.SetValue<double>(() => this.EnableBalanceT0, value);
      }
    }
    
    public double EnableBalanceT2
    {
      get
      {
        return base.GetValue<double>(() => this.EnableBalanceT2);
      }

      set
      {
        base.SetValue<double>(() => this.EnableBalanceT2, value);
      }
    }
    
    public double EnableBalanceT3
    {
      get
      {
        return base.GetValue<double>(() => this.EnableBalanceT3);
      }

      set
      {
        base.SetValue<double>(() => this.EnableBalanceT3, value);
      }
    }
    
    public double AvailableTall
    {
      get
      {
        return base.GetValue<double>(() => this.AvailableTall);
      }

      set
      {
        base.SetValue<double>(() => this.AvailableTall, value);
      }
    }
    
    public double RealBuyBalance
    {
      get
      {
        return base.GetValue<double>(() => this.RealBuyBalance);
      }

      set
      {
        base.SetValue<double>(() => this.RealBuyBalance, value);
      }
    }
    
    public double RealSellBalance
    {
      get
      {
        return base.GetValue<double>(() => this.RealSellBalance);
      }

      set
      {
        base.SetValue<double>(() => this.RealSellBalance, value);
      }
    }
    
    /// <summary>
    /// ExchangeType is kept as a string through the base class, unlike the char used for AssetProp,
    /// so comparisons against it are string comparisons, not char comparisons.
    /// </summary>
    public string ExchangeType
    {
      get
      {
        return base.GetValue<string>(() => this.ExchangeType);
      }

      set
      {
        base.SetValue<string>(() => this.ExchangeType, value);
      }
    }
    
    /// <summary>
    /// The asset breakdown from FutuAsset through OtherAsset is a set of independent values. The
    /// class never sums them, so their total need not match AssetBalance or NetAsset.
    /// </summary>
    public double FutuAsset
    {
      get
      {
        return base.GetValue<double>(() => this.FutuAsset);
      }

      set
      {
        base.SetValue<double>(() => this.FutuAsset, value);
      }
    }
    
    public double StockAsset
    {
      get
      {
        return base.GetValue<double>(() => this.StockAsset);
      }

      set
      {
        base.SetValue<double>(() => this.StockAsset, value);
      }
    }
    
    public double BondAsset
    {
      get
      {
        return base.GetValue<double>(() => this.BondAsset);
      }

      set
      {
        base.SetValue<double>(() => this.BondAsset, value);
      }
    }
    
    public double FundAsset
    {
      get
      {
        return base.GetValue<double>(() => this.FundAsset);
      }

      set
      {
        base.SetValue<double>(() => this.FundAsset, value);
      }
    }
    
    public double RepoAsset
    {
      get
      {
        return base.GetValue<double>(() => this.RepoAsset);
      }

      set
      {
        base.SetValue<double>(() => this.RepoAsset, value);
      }
    }
    
    public double OptionAsset
    {
      get
      {
        return base.GetValue<double>(() => this.OptionAsset);
      }

      set
      {
        base.SetValue<double>(() => this.OptionAsset, value);
      }
    }
    
    public double OtherAsset
    {
      get
      {
        return base.GetValue<double>(() => this.OtherAsset);
      }

      set
      {
        base.SetValue<double>(() => this.OtherAsset, value);
      }
    }
    
    /// <summary>
    /// AccountCode and AssetNo are identifiers kept as strings through the base class, alongside
    /// FundAccount at the top. The class does not check that they agree with each other.
    /// </summary>
    public string AccountCode
    {
      get
      {
        return base.GetValue<string>(() => this.AccountCode);
      }

      set
      {
        base.SetValue<string>(() => this.AccountCode, value);
      }
    }
    
    public string AssetNo
    {
      get
      {
        return base.GetValue<string>(() => this.AssetNo);
      }

      set
      {
        base.SetValue<string>(() => this.AssetNo, value);
      }
    }

    /// <summary>
    /// The parameterless constructor does nothing beyond the base constructor. The field-backed
    /// properties start at their type defaults, and every other property holds whatever GetValue
    /// returns for a slot that has never been set.
    /// </summary>
    public CapitalQryResponse() { }
    /// <summary>
    /// CanOutBalance is an int auto-property, so a double amount must be cast to store it, and the
    /// cast truncates toward zero: 12.9 becomes 12, and -12.9 becomes -12.
    /// </summary>
    public int CanOutBalance { get; set; }
    /// <summary>
    /// Like CanOutBalance, this auto-property stores its value directly without the base class, so
    /// setting it does not call SetValue.
    /// </summary>
    public double DigitalCurrencyFareBalance { get; set; }
    /// <summary>
    /// MoneyTypes is a separate string from MoneyType near the top. The two are not linked, so
    /// setting one leaves the other unchanged.
    /// </summary>
    public string MoneyTypes { get; set; }
  }
}
