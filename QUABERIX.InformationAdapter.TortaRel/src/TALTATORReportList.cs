/*
 * Holds report items typed by the IReportItem interface to fulfil the IReportList contract.
 */
using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class TALTATORReportList : IReportList
    {
        #region IReportList Members

        public List<QUABERIX.Common.Models.IReportItem> Data { get; set; }

        #endregion
    }
}
