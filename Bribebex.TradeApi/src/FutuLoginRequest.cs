/*
 * Builds a login request that passes no user to the base and presets three things: client
 * authentication off, the asset property, and the product info.
 */
namespace Bribebex.TradeApi
{
  using System;
  using System.Reflection;

  public class FutuLoginRequest : FutuRequest
  {
    public FutuLoginRequest() : base(null)
    {
      Assembly entryAssembly = Assembly.GetEntryAssembly();
      this.EnableClientAuth = false;
      // Fills a format string, taken from the field name table by key, with the entry assembly's
      // version.
      this.UserProductInfo = string.Format(FieldNameTable.FieldNames.yqHGJ2SXdjj(3936), entryAssembly.GetName().Version);
      this.AssetProp = '9';
    }

    public string UserProductInfo { get; set; }

    public string InterfaceProductInfo { get; set; }

    public string IP { get; set; }

    public string MAC { get; set; }

    public bool EnableClientAuth { get; set; }

    public string AuthCode { get; set; }

    public string TraderFront { get; set; }
  }
}
