using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// 终端公告：登录后（LoginHelper）或状态栏（BottomViewModel.OnNotice）打开，列出公告
    /// </summary>
    [Export("TerminalNoticeQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TerminalNoticeQueryViewModel : Plugin
    {
        public ObservableCollection<TerminalNoticeInfo> NoticeList
        {
            get { return GetValue(() => NoticeList); }
            set { SetValue(() => NoticeList, value); }
        }

        public override void UpdateParam(object param)
        {
            base.UpdateParam(param);
            var notices = param as IEnumerable<TerminalNoticeQryResponse>;
            if (notices == null)
            {
                return;
            }
            NoticeList = new ObservableCollection<TerminalNoticeInfo>();
            foreach (var notice in notices)
            {
                var info = new TerminalNoticeInfo { NoticeQryInfo = notice };
                // NoticeContentType '1' means BullContent is the URL of a web page.
                if (notice.NoticeContentType == '1')
                {
                    info.WebPagePlugin = IoC.Get<IPage>("NoticeBrowserPageViewModel");
                    info.WebPagePlugin.Url = notice.BullContent.Trim();
                }
                NoticeList.Add(info);
            }
        }
    }
}
