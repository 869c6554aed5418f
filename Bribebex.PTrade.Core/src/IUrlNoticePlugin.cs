/*
 * Contract taking a title and a list of URL notice entries.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{
    public interface IUrlNoticePlugin
    {
        /// <summary>
        /// Pre and post notice text default to empty strings.
        /// </summary>
        void SetParam(string title, List<UrlNoticeInfo> urlNoticeInfos, string preNotice = "", string postNotice = "");
    }
}
