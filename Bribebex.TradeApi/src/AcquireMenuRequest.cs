/*
 * Carries the fields for an acquire-menu request. The user goes to the Request base, and
 * TerminalType starts at '1'. The other members keep their defaults until a caller sets them:
 * PasswordType is '\0', NewPassword and ExchangeType are null, and BeginExchDate is 0.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public class AcquireMenuRequest : Request
    {
        public  char PasswordType { [MethodImpl(MethodImplOptions.NoInlining)] get { return passwordType; } [MethodImpl(MethodImplOptions.NoInlining)] set { passwordType = value; } }  private char passwordType;

public  String NewPassword { [MethodImpl(MethodImplOptions.NoInlining)] get { return newPassword; } [MethodImpl(MethodImplOptions.NoInlining)] set { newPassword = value; } }  private String newPassword;

public  char TerminalType { [MethodImpl(MethodImplOptions.NoInlining)] get { return terminalType; } [MethodImpl(MethodImplOptions.NoInlining)] set { terminalType = value; } }  private char terminalType;

    [MethodImpl(MethodImplOptions.NoInlining)]
        public AcquireMenuRequest( IUser user ) : base ( user )
        {
            // TerminalType is preset here, so a caller that never touches it still carries '1';
            // assigning it later simply replaces the value.
            TerminalType = '1';
        }
        public int BeginExchDate { get; set; }
        public string ExchangeType { get; set; }
    }
}
