/*
 * Bindable settings for a notice: a title, text shown before and after the links, the list of
 * UrlNoticeInfo entries, and whether to use an embedded explorer. The constructor supplies an
 * empty list so that callers can add entries without checking for null.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class UrlNoticeParam : BindableBase
    {
        public UrlNoticeParam()
        {
            UrlNoticeInfos = new List<UrlNoticeInfo>();
            EmbeddedExplorer = false;
        }
        public string Title
        {
            get { return GetValue(() => Title); }
            set { SetValue(() => Title, value); }
        }

        /// <summary>
        /// List&lt;T&gt; raises no collection-change events, so adding items notifies nothing; only
        /// assigning a new list goes through SetValue.
        /// </summary>
        public List<UrlNoticeInfo> UrlNoticeInfos
        {
            get
            {
                return GetValue(() => UrlNoticeInfos);
            }
            set
            {
                SetValue(() => UrlNoticeInfos, value);
            }
        }

        public string PreNotice
        {
            get { return GetValue(() => PreNotice); }
            set { SetValue(() => PreNotice, value); }
        }

        public string PostNotice
        {
            get { return GetValue(() => PostNotice); }
            set { SetValue(() => PostNotice, value); }
        }

        public bool EmbeddedExplorer
        {
            get { return GetValue(() => EmbeddedExplorer); }
            set { SetValue(() => EmbeddedExplorer, value); }
        }
    }
}
