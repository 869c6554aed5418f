/*
 * Wraps a list of announcement items to satisfy the IAnnouncementList contract.
 */
using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class TALTATORAnnouncementList : IAnnouncementList
    {
        public List<IAnnouncementItem> Data { get; set; }
    }
}
