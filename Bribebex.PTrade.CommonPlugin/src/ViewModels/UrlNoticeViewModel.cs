/*
 * Backs a dialog that shows agreement text (preamble, a list of links, body) and collects the
 * user's acceptance into DialogResult. UpdateParam fills the text, the links and the browser
 * choice from a UrlNoticeParam. Clicking a link either adds it as a page in one embedded browser
 * window that is reused across clicks, or passes the URL to explorer.exe. OK sets DialogResult to
 * true only when no checkable link is left unchecked, Cancel sets it to false, and closing the
 * dialog also closes the embedded browser window if one was opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.CommonPlugin.ViewModels
{

    /// <summary>
    /// Url通知公告插件
    /// </summary>
    [Export("UrlNoticeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UrlNoticeViewModel : Plugin
    {
        /// <summary>
        /// 初始化<see cref="UrlNoticeViewModel"/> 实例
        /// </summary>
        public UrlNoticeViewModel()
        {
            UrlList = new List<UrlNoticeInfo>();
        }

        /// <summary>
        /// 获取或设置对话框的返回值
        /// <para>null（未确定）;false（选择“取消”）;true（选择“确认”）</para>
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 获取或设置协议的前言内容
        /// </summary>
        public string PreNotice
        {
            get { return GetValue(() => PreNotice); }
            set { SetValue(() => PreNotice, value); }
        }

        /// <summary>
        /// 获取或设置协议的链接文件列表
        /// </summary>
        public IList<UrlNoticeInfo> UrlList
        {
            get { return GetValue(() => UrlList); }
            set { SetValue(() => UrlList, value); }
        }

        /// <summary>
        /// 获取或设置协议的正文
        /// </summary>
        public string PostNotice
        {
            get { return GetValue(() => PostNotice); }
            set { SetValue(() => PostNotice, value); }
        }

        /// <summary>
        /// Set only by UpdateParam and false by default, so links open through explorer.exe unless
        /// the parameter enables the embedded browser.
        /// </summary>
        bool _EmbeddedExplorer;

        /// <summary>
        /// Created on the first embedded link click and reused afterwards, so later links add pages
        /// to the same window.
        /// </summary>
        UrlWebViewModel _UrlWebViewModel;

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="param">参数</param>
        public override void UpdateParam(object param)
        {
            // Any other parameter type is ignored and the properties keep their previous values.
            UrlNoticeParam d = param as UrlNoticeParam;
            if (d != null)
            {
                Title = d.Title;
                UrlList = d.UrlNoticeInfos;
                PreNotice = d.PreNotice;
                PostNotice = d.PostNotice;
                _EmbeddedExplorer = d.EmbeddedExplorer;
            }
        }

        public override void OnClosed()
        {
            // Null until a link has been opened in the embedded browser.
            _UrlWebViewModel?.TryClose();
            base.OnClosed();
        }

        /// <summary>
        /// 获取URL打开的命令
        /// </summary>
        public ICommand UrlCommand
        {
            get
            {
                // The getter builds a new command on every read; a null parameter does nothing.
                return new DelegateCommand<UrlNoticeInfo>(pp => {
                    if (pp != null)
                    {
                        try
                        {
                            if (_EmbeddedExplorer)
                            {
                                if (_UrlWebViewModel == null)
                                {
                                    // Title is copied only when the window is created, so a later
                                    // title change does not reach it.
                                    _UrlWebViewModel = new UrlWebViewModel() { Title = Title };
                                }
                                _UrlWebViewModel.AddPage(pp.Url, pp.Name);
                                // Shown again on each click, after AddPage has made the new page
                                // current.
                                WindowManager.ShowWindow(_UrlWebViewModel);
                                return;
                            }
                            // Any exception from opening the link is caught below and shown in an
                            // error box instead of reaching the caller.
                            Process.Start("explorer.exe", pp.Url);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Error(ex.Message, "打开URL地址");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 获取确定命令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Links with EnableCheck off never block OK, and an empty list lets OK
                    // through.
                    if (UrlList.Count(p => p.EnableCheck && p.IsChecked == false) > 0)
                    {
                        MessageBox.Info("请同意所有协议", "提示");
                        return;
                    }
                    DialogResult = true;
                });
            }
        }

        /// <summary>
        /// 获取取消命令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Only sets the result; it does not check the link boxes.
                return new DelegateCommand(() => DialogResult = false);
            }
        }
    }
}
