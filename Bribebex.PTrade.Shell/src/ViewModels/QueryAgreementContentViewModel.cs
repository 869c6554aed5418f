/*
 * Dialog that shows one signed electronic agreement record. The constructor copies the file name,
 * signing date, signing time and content from the query response. If StringHelper.IsUrl judges the
 * content to be a URL, the constructor gets a browser page from IoC and points it at the trimmed
 * content so the agreement is shown as a web page. Otherwise the content is shown as text.
 * OKCommand closes the dialog with a true result.
 */
using System;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// 协议内容查询界面
    /// </summary>
    public class QueryAgreementContentViewModel : Plugin
    {
        /// <summary>
        /// 设置或获取对话框结果
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 电子协议文件名
        /// </summary>
        public string FileName
        {
            get { return GetValue(() => FileName); }
            set { SetValue(() => FileName, value); }
        }

        /// <summary>
        /// 电子协议文件内容
        /// </summary>
        public string FileContent
        {
            get { return GetValue(() => FileContent); }
            set { SetValue(() => FileContent, value); }
        }

        /// <summary>
        /// 电子协议签署日期
        /// </summary>
        public int CurrDate
        {
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); }
        }

        /// <summary>
        /// 电子协议签署时间
        /// </summary>
        public int CurrTime
        {
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); }
        }

        /// <summary>
        /// 电子协议内容是否为网址
        /// </summary>
        public bool IsUrl
        {
            get { return GetValue(() => IsUrl); }
            set { SetValue(() => IsUrl, value); }
        }

        public IPage WebPagePlugin
        {
            get { return GetValue(() => WebPagePlugin); }
            set { SetValue(() => WebPagePlugin, value); }
        }

        /// <summary>
        /// info is dereferenced right away, so it must not be null.
        /// </summary>
        public QueryAgreementContentViewModel(AgreementSignRecordQryResponse info)
        {
            FileName = info.FileName;
            CurrDate = info.CurrDate;
            CurrTime = info.CurrTime;
            FileContent = info.FileContent;

            IsUrl = StringHelper.IsUrl(FileContent);
            if (IsUrl)
            {
                // NoticeBrowserPageViewModel is exported with CreationPolicy.NonShared, so each
                // dialog gets its own page instance.
                WebPagePlugin = IoC.Get<IPage>("NoticeBrowserPageViewModel");
                WebPagePlugin.Url = FileContent.Trim();
            }
        }

        public ICommand OKCommand
        {
            // Each read of OKCommand creates a new DelegateCommand.
            get { return new DelegateCommand(OnOKCommand); }
        }

        private void OnOKCommand()
        {
            // Closes the dialog with a true result.
            TryClose(true);
        }
    }
}
