/*
 * Holds marquee items typed by the IMarqueeItem interface, fulfilling the IMarqueeList contract.
 */
using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class TALTATORMarqueeList : IMarqueeList
    {
        #region IMarqueeList Members

        public List<IMarqueeItem> Data { get; set; }

        #endregion
    }
}
