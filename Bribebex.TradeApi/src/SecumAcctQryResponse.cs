/*
 * Holds one record of an account query reply as plain settable properties, with no logic of its
 * own, and derives from Response so it can be used wherever that base type is expected. Unset
 * strings read as null, unset chars as '\0' and unset ints as 0, so a genuine zero or empty value
 * cannot be told apart from a missing one.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// One row of a fund account lookup result; PositionStr presumably marks where the next page of
    /// results starts.
    /// </summary>
    public class SecumAcctQryResponse : Response
    {
        public string ProdtaNo { get; set; }
        public string SecumAccount { get; set; }
        public string FundAccount { get; set; }
        public string ClientId { get; set; }
        /// <summary>
        /// Single-character code fields like this one hold one char each with no check on which
        /// values are allowed.
        /// </summary>
        public char ProdholderStatus { get; set; }
        /// <summary>
        /// Date-like fields are plain ints with no type or range check.
        /// </summary>
        public int OpenDate { get; set; }
        public string TransAccount { get; set; }
        public string ClientName { get; set; }
        public string PositionStr { get; set; }
        public char ProdholderKind { get; set; }
        public int BranchNo { get; set; }
        public int DepartmentId { get; set; }
        public string StationAddr { get; set; }
        public string DepositAcct { get; set; }
        public char EntrustProp { get; set; }
        public int ReportUnit { get; set; }
        public char CurrencyType { get; set; }
        public char IdKind { get; set; }
        public string IdNo { get; set; }
        public int NationCode { get; set; }
        public int HoldingProp { get; set; }
        public int AgentFlag { get; set; }
        public int LogoutDate { get; set; }
        public int LstTransDate { get; set; }
        public string LstTransCode { get; set; }
        public int SysDate { get; set; }
        public char FundAccountType { get; set; }
        public char FundAccountLevel { get; set; }
        public char FundAccountAttr { get; set; }
        public string AssetNo { get; set; }
        public int SystemNo { get; set; }
        public char RightFlag { get; set; }
        public char AccountMgrFlag { get; set; }
        public char CapitalMgrFlag { get; set; }
        public char AuditorCode { get; set; }
        public char AuditorAuthFlag { get; set; }
        public char ExposureBaseDegree { get; set; }
        public char PayMode { get; set; }
        /// <summary>
        /// Amount fields from here on are strings rather than decimals, so they must be parsed
        /// before any sum or comparison, and nothing here checks their format.
        /// </summary>
        public string InitialFund { get; set; }
        public string OpenBrhName { get; set; }
        public string EnableBalance { get; set; }
        public string FrozenBalance { get; set; }
        public string Guarantee { get; set; }
        public string MknValue { get; set; }
        public string MPosiBond { get; set; }
        public string MPosiStock { get; set; }
        public string MPosiThirdstock { get; set; }
        /// <summary>
        /// TotalAsset is not derived from the balances above; it holds only whatever value was
        /// assigned to it.
        /// </summary>
        public string TotalAsset { get; set; }
        public string SecuMchLiability { get; set; }
        public string SecuMchDebt { get; set; }
        public string SecuMchBal { get; set; }
        public char SecuPropertyLevelFlag { get; set; }
        public char BackupFlag { get; set; }
        public string OpenNode { get; set; }
        public int LstVerifyDate { get; set; }
    }
}
