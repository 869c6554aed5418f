/*
 * Bundles the inputs of a password-change request for the IUser given at construction. FunctionNo,
 * PasswordType and NewPassword are stored unchecked, and TerminalType is preset.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.TradeApi;

public class ModifyPwdRequest : Request {
    private int functionNo;
    private char passwordType;
    private string newPassword;
    private char terminalType;
    /// <summary>
    /// Sets TerminalType to '1', the same default LoginRequest uses, though the two classes keep
    /// separate fields. FunctionNo stays 0 and PasswordType stays '\0' until assigned.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ModifyPwdRequest(IUser user) : base(user) {
        TerminalType = '1';
    }
    public int FunctionNo {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return functionNo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            functionNo = value;
        }
    }
    public char PasswordType {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return passwordType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            passwordType = value;
        }
    }
    /// <summary>
    /// Stored as given; null and empty strings are both accepted.
    /// </summary>
    public string NewPassword {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return newPassword;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            newPassword = value;
        }
    }
    public char TerminalType {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return terminalType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            terminalType = value;
        }
    }
}
