namespace HSCloud.Ptrade.Component.LicenseEx
{
    /// <summary>
    /// Stand-in for the vendor's licence component: no licence server is reached and none is
    /// granted, so the current licence names no menu or tool (every identifier is null).
    /// </summary>
    public static class LicenseServiceEx
    {
        public static LicenseInfoEx CurrentLicense { get; } = new LicenseInfoEx();
    }

    /// <summary>
    /// Stand-in for the licence's menu and tool identifiers, as Constant.XCConstantInit reads them.
    /// </summary>
    public partial class LicenseInfoEx
    {
        public string PBOXFASTMenu { get; }
        public string PBOXFASTai { get; }
        public string PBOXFASTalgorithmbar { get; }
        public string PBOXFASTalpha { get; }
        public string PBOXFASTatimet0 { get; }
        public string PBOXFASTbacktest { get; }
        public string PBOXFASTbasketfileimport { get; }
        public string PBOXFASTbaskettrade { get; }
        public string PBOXFASTburialpurchase { get; }
        public string PBOXFASTconvertiblebondautoarbitrage { get; }
        public string PBOXFASTconvertiblebondmanualarbitrage { get; }
        public string PBOXFASTdiskarbitrage { get; }
        public string PBOXFASTdisksweeping { get; }
        public string PBOXFASTdominant { get; }
        public string PBOXFASTetfbreaktrade { get; }
        public string PBOXFASTetftrend { get; }
        public string PBOXFASTfastorder { get; }
        public string PBOXFASTfasttradecutting { get; }
        public string PBOXFASTfileimport { get; }
        public string PBOXFASTfuturestrade { get; }
        public string PBOXFASTgrabtrade { get; }
        public string PBOXFASTgridquantification { get; }
        public string PBOXFASTgridtrade { get; }
        public string PBOXFASTkweaselling { get; }
        public string PBOXFASTmargintrade { get; }
        public string PBOXFASTmultiaccountstockholding { get; }
        public string PBOXFASTmultiaccounttrading { get; }
        public string PBOXFASTmultipoolstrategy { get; }
        public string PBOXFASTneeqstarget { get; }
        public string PBOXFASToptiontrade { get; }
        public string PBOXFASTputintothelimitmonitor { get; }
        public string PBOXFASTpythonstrategy { get; }
        public string PBOXFASTquote { get; }
        public string PBOXFASTsimplebasket { get; }
        public string PBOXFASTsnatchingsurface { get; }
        public string PBOXFASTstocktrade { get; }
        public string PBOXFASTstrategymarket { get; }
        public string PBOXFASTstrategymonitor { get; }
        public string PBOXFASTstrategyresearch { get; }
        public string PBOXFASTtimingtrade { get; }
        public string PBOXFASTtool { get; }
        public string PBOXFASTtrade { get; }
        public string PBOXFASTtransaction { get; }
        public string PBOXFASTtrustedstrategy { get; }
        public string PBOXFASTvote { get; }
        public string PBOXFASTweekkline { get; }
        public string QTOpMenu { get; }
        public string THSAPIchangepositoncompany { get; }
        public string THSAPIquotaallocationtool { get; }
        public string THSAPIspecialtool { get; }
        public string THSAPIstockfutureanalysis { get; }
    }
}
