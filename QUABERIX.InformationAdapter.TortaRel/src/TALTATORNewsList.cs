/*
 * Wraps news items as INewsItem entries for the INewsList contract.
 */
using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class TALTATORNewsList : INewsList
    {
        public List<QUABERIX.Common.Models.INewsItem> Data { get; set; }
    }
}
