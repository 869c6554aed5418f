/*
 * Holds one account entry of a group query reply as four plain fields behind pass-through
 * properties, added on top of whatever the Response base class provides.
 */
using System.Runtime.CompilerServices;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
  /// <summary>
  /// Unset fields read as null for the account, '\0' for the two char fields and 0 for the node
  /// type.
  /// </summary>
  public class UserGroupAccountQryResponse : Response
  {
    private string fundAccount;

    private char assetProp;

    private char clientName;

    private int nodeType;

    public string FundAccount
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.fundAccount; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.fundAccount = value; }
    }

    public char AssetProp
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.assetProp; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.assetProp = value; }
    }

    public char ClientName
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.clientName; }
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.clientName = value; }
    }

    public int NodeType
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get { return this.nodeType; }
      // Any int is accepted for the node type; no range is enforced here.
      [MethodImpl(MethodImplOptions.NoInlining)] set { this.nodeType = value; }
    }
  }
}
