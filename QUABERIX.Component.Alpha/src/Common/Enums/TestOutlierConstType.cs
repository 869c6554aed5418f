/*
 * Outlier trimming methods for factors are MAD, 3-sigma and winsorizing (Sorize), with implicit
 * values 0 to 2.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// 因子去极值
    /// </summary>
    internal enum TestOutlierConstType
    {
        [Description("MAD")]
        Mad,
        [Description("3-Sigma")]
        Sigma,
        [Description("WinSorize")]
        Sorize
    }
}
