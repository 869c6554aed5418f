/*
 * Supplies the WPF resource keys for the ETF arbitrage region and setting templates. Each static
 * property builds a new ComponentResourceKey from this type and a fixed string id.
 * ComponentResourceKey compares equal when the type and the id match, so a fresh instance on every
 * read still finds the same resource in a dictionary. A template is found only when its dictionary
 * entry is keyed with this type and the identical string.
 */
using System.Windows;
using Microsoft.Win32;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using SELLAFEN.Themes;
namespace SELLAFEN.ETFArbitrage.Themes
{
  public class ETFArbitrageThemeKeys:ThemeKeys
  {
    /// <summary>
    /// Each read allocates a new key, so callers should compare keys with Equals and not by
    /// reference.
    /// </summary>
    public static ComponentResourceKey ETFMonitorMangerRegionTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // The string id must match the id used where the resource is defined, so renaming either
        // side alone breaks the lookup.
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFMonitorMangerRegionTemplateKey");
      }
    }

    public static ComponentResourceKey ETFArbitragePrepareSettingTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFArbitragePrepareSettingTemplateKey");
      }
    }

    public static ComponentResourceKey ETFComponentDetailsMonitorRegionTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFComponentDetailsMonitorRegionTemplateKey");
      }
    }

    public static ComponentResourceKey ETFSuspensionInfoRegionTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFSuspensionInfoRegionTemplateKey");
      }
    }

    public static ComponentResourceKey ETFArbitrageInfoRegionTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFArbitrageInfoRegionTemplateKey");
      }
    }

    public static ComponentResourceKey ETFManualRegionTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFManualRegionTemplateKey");
      }
    }

    public static ComponentResourceKey ETFAutoRegionTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFAutoRegionTemplateKey");
      }
    }

    /// <summary>
    /// The global setting key sits beside separate keys for the modify-price and rate settings that
    /// follow.
    /// </summary>
    public static ComponentResourceKey ETFArbitrageGlobalSettingTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFArbitrageGlobalSettingTemplateKey");
      }
    }

    public static ComponentResourceKey ETFArbitrageModifyPriceSettingTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFArbitrageModifyPriceSettingTemplateKey");
      }
    }

    /// <summary>
    /// The id repeats the property name, the same pattern as every other key here.
    /// </summary>
    public static ComponentResourceKey ETFArbitrageRateSettingTemplateKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return new ComponentResourceKey(typeof(ETFArbitrageThemeKeys),"ETFArbitrageRateSettingTemplateKey");
      }
    }

    /// <summary>
    /// All members are static, so creating an instance adds nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ETFArbitrageThemeKeys(){
    }
  }
}
