namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static partial class StringResources
    {
        internal static string AlgoBusSyncPasswordResponse => "[StringResources:AlgoBusSyncPasswordResponse]";
        internal static string Caption_Confirm => "[StringResources:Caption_Confirm]";
        internal static string Caption_Error => "[StringResources:Caption_Error]";
        internal static string Caption_Normal => "[StringResources:Caption_Normal]";
        internal static string MultipleErrorInfo => "[StringResources:MultipleErrorInfo]";
        internal static string VD_Cancel_Confirm => "[StringResources:VD_Cancel_Confirm]";
        internal static string VD_Cancel_Please_SelectReportCode => "[StringResources:VD_Cancel_Please_SelectReportCode]";
    }
}
