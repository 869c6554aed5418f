/*
 * Collects the parameters of one entrust request for the IUser passed at construction, as twenty
 * backing fields behind NoInlining accessors plus a single auto-property. None of the setters
 * validate, convert or relate values to one another. Any consistency between price, amount,
 * balance and the string fields is therefore left to the caller or to code that reads the object.
 * The only preset is RegisteSureFlag; everything else begins at its type default of 0, 0.0, '\0'
 * or null.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.TradeApi;

public class SecuprtEntrustRequest : Request {
    private string quoteNo;
    private string exchangeType;
    private string stockAccount;
    private string stockCode;
    /// <summary>
    /// Price is kept twice, as entrustPrice and as entrustPriceStr, and neither setter touches the
    /// other. Setting EntrustPrice to 10.5 leaves EntrustPriceStr null unless it is assigned too.
    /// </summary>
    private double entrustPrice;
    private string entrustPriceStr;
    /// <summary>
    /// An int, so only whole amounts can be held, while EntrustBalance is a double.
    /// </summary>
    private int entrustAmount;
    private string entrustProp;
    /// <summary>
    /// Single char fields such as this one default to '\0', which cannot be told apart from a
    /// deliberately assigned null character.
    /// </summary>
    private char entrustBS;
    private double entrustBalance;
    private char registeSureFlag;
    private string propSeatNo;
    private char voteType;
    private char reductionType;
    private string oppLofCode;
    private string agreementId;
    private char entrustType;
    private string cbpconferId;
    private string riskSignNo;
    private string reitsExpandType;
    /// <summary>
    /// Passes the user to the Request base and presets RegisteSureFlag to '1'. Because the
    /// constructor always runs first, a caller who assigns the property later overwrites that
    /// value.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SecuprtEntrustRequest(IUser user) : base(user) {
        RegisteSureFlag = '1';
    }
    public string QuoteNo {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return quoteNo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            quoteNo = value;
        }
    }
    public string ExchangeType {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return exchangeType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            exchangeType = value;
        }
    }
    public string StockAccount {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return stockAccount;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            stockAccount = value;
        }
    }
    public string StockCode {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return stockCode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            stockCode = value;
        }
    }
    /// <summary>
    /// As a double, a price such as 0.1 is stored as the nearest binary value, not exactly.
    /// EntrustPriceStr can carry the exact text alongside it.
    /// </summary>
    public double EntrustPrice {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return entrustPrice;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            entrustPrice = value;
        }
    }
    public string EntrustPriceStr {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return entrustPriceStr;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            entrustPriceStr = value;
        }
    }
    public int EntrustAmount {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return entrustAmount;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            entrustAmount = value;
        }
    }
    public string EntrustProp {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return entrustProp;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            entrustProp = value;
        }
    }
    public char EntrustBS {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return entrustBS;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            entrustBS = value;
        }
    }
    /// <summary>
    /// Independent of EntrustPrice and EntrustAmount, since no setter computes it from them. A
    /// price of 10 and an amount of 100 leave it at 0.0 until it is assigned.
    /// </summary>
    public double EntrustBalance {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return entrustBalance;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            entrustBalance = value;
        }
    }
    /// <summary>
    /// Reads '1' straight after construction, which makes it the only member here with a
    /// non-default starting value.
    /// </summary>
    public char RegisteSureFlag {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return registeSureFlag;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            registeSureFlag = value;
        }
    }
    public string PropSeatNo {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return propSeatNo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            propSeatNo = value;
        }
    }
    public char VoteType {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return voteType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            voteType = value;
        }
    }
    public char ReductionType {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return reductionType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            reductionType = value;
        }
    }
    public string OppLofCode {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return oppLofCode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            oppLofCode = value;
        }
    }
    public string AgreementId {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return agreementId;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            agreementId = value;
        }
    }
    public char EntrustType {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return entrustType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            entrustType = value;
        }
    }
    public string CbpconferId {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return cbpconferId;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            cbpconferId = value;
        }
    }
    public string RiskSignNo {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return riskSignNo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            riskSignNo = value;
        }
    }
    public string ReitsExpandType {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return reitsExpandType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            reitsExpandType = value;
        }
    }
    /// <summary>
    /// An auto-property without NoInlining, starting at 0, and the one member here with no explicit
    /// backing field.
    /// </summary>
    public int BatchNo { get; set; }
}
