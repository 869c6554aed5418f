/*
 * Carries the fields of a login request, most of them strings and chars that the class stores
 * exactly as assigned, with no validation or encoding. Construction sets two defaults before any
 * caller assignment, so a caller who wants other values must set AssetProp or TerminalType
 * afterwards. The explicit properties and the auto-properties at the end behave the same way. The
 * only difference is that the explicit accessors carry NoInlining, which keeps each one a separate
 * call at run time.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi;

public class LoginRequest : Request {
    private char terminalType;
    private string clientVersion;
    private string clientMD5;
    private string securityInfo;
    private string managerNo;
    private string authOrizationId;
    private string appId;
    private string authOrizeCode;
    private string agwAccount;
    private string agwPassword;
    private int systemNo;
    private string clientRemark;
    /// <summary>
    /// Unlike the other request types, this takes no IUser and passes null to the Request base.
    /// AssetProp is inherited rather than declared here. After this constructor it reads '0' and
    /// TerminalType reads '1'.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public LoginRequest() : base(null) {
        AssetProp = '0';
        TerminalType = '1';
    }
    /// <summary>
    /// Defaults to '1' from the constructor, rather than '\0' like the other char members.
    /// </summary>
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
    public string ClientVersion {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return clientVersion;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            clientVersion = value;
        }
    }
    public string ClientMD5 {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return clientMD5;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            clientMD5 = value;
        }
    }
    public string SecurityInfo {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return securityInfo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            securityInfo = value;
        }
    }
    public string ManagerNo {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return managerNo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            managerNo = value;
        }
    }
    public string AuthOrizationId {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return authOrizationId;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            authOrizationId = value;
        }
    }
    public string AppId {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return appId;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            appId = value;
        }
    }
    public string AuthOrizeCode {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return authOrizeCode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            authOrizeCode = value;
        }
    }
    public string AGWAccount {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return agwAccount;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            agwAccount = value;
        }
    }
    /// <summary>
    /// Holds the value exactly as assigned. Nothing here clears or masks it after use, so the
    /// object retains it for its whole lifetime.
    /// </summary>
    public string AGWPassword {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return agwPassword;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            agwPassword = value;
        }
    }
    public int SystemNo {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return systemNo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            systemNo = value;
        }
    }
    public string ClientRemark {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return clientRemark;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            clientRemark = value;
        }
    }
    /// <summary>
    /// These auto-properties get no constructor default: the char ones start as '\0' and the
    /// strings as null, so a consumer cannot tell an unset value from one set to those defaults.
    /// </summary>
    public char AccountType { get; set; }
    public char LoginType { get; set; }
    public string RmtAppInfo { get; set; }
    public string YybNo { get; set; }
    public string SessionNo { get; set; }
    public char CheckKeyFlag { get; set; }
}
