/*
 * Serves Chromium's file chooser requests with dialogs owned by the window that contains the given
 * element. OnFileDialog returns false to CEF for save requests, and for open requests while
 * WebBrowserManager disables local uploads. Everything else runs on the owner's dispatcher: a
 * single or multiple file pick is passed back as the chosen paths, and a folder pick is expanded
 * by GetAllFiles into the folder and everything beneath it. A dismissed dialog cancels the
 * callback, and the first chosen file is kept in LastOpenFilePathForUpload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Windows;
using TORREBEX.WPF.WebBrowser;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    class DialogHandler : CefSharp.IDialogHandler
    {
        /// <summary>
        /// 文件上传时最近打开的文件路径
        /// </summary>
        private string _lastOpenFilePathForUpload;

        /// <summary>
        /// Supplies the dispatcher that runs the dialogs on the UI thread and the parent window
        /// that owns each dialog.
        /// </summary>
        readonly System.Windows.DependencyObject _owner;

        /// <summary>
        /// 文件上传时最近打开的文件路径
        /// </summary>
        public string LastOpenFilePathForUpload
        {
            get
            {
                return _lastOpenFilePathForUpload;
            }
            set
            {
                _lastOpenFilePathForUpload = value;
            }
        }
        /// <summary>
        /// 获取指定路径下所有文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> GetAllFiles(string path)
        {
            // The starting folder is the first entry, and each recursive call adds its subfolder
            // before that subfolder's contents. For example, folder A holding file x and subfolder
            // B with file y gives A, A\x, A\B, A\B\y, with siblings in the order
            // GetFileSystemInfos returns them.
            List<string> lstFiles = new List<string>();
            lstFiles.Add(path);//添加当前文件夹

            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            FileSystemInfo[] fileSystemInfos = directoryInfo.GetFileSystemInfos();
            if (fileSystemInfos != null && fileSystemInfos.Length > 0)
            {
                foreach (var fileSystemInfo in fileSystemInfos)
                {
                    if ((fileSystemInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)//判断是不是文件夹，如果是，递归调用
                    {
                        lstFiles.AddRange(GetAllFiles((fileSystemInfo as DirectoryInfo).FullName));
                    }
                    else//如果不是文件夹，则添加到列表
                    {
                        lstFiles.Add(fileSystemInfo.FullName);
                    }
                }

            }
            return lstFiles;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFiletypeString(string fileExtension)
        {
            // This is the default filter text. When a registry key is missing, the trailing '|' is
            // trimmed off and "All suported Websites|*.htm*;*.xml;*.gif" is returned; trimming
            // stops at the 'f'.
            string type = "All suported Websites|*.htm*;*.xml;*.gif|";
            try
            {
                string fileKey;
                using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(fileExtension))
                {
                    if (null == rk)
                        return type.TrimEnd(new char[] { '|', '*', '.' });
                    // The extension key's default value names a second HKEY_CLASSES_ROOT key, and
                    // that key's default value is returned as the type description. If the first
                    // value is missing, passing null to OpenSubKey throws, and the catch returns
                    // an empty string.
                    fileKey = (string)rk.GetValue(null);
                }

                using (RegistryKey fileExtKey = Registry.ClassesRoot.OpenSubKey(fileKey))
                {
                    if (null == fileExtKey)
                        return type.TrimEnd(new char[] { '|', '*', '.' });
                    type = (string)fileExtKey.GetValue(null);
                }
            }
            catch
            {
                return string.Empty;
            }
            return type;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public DialogHandler(System.Windows.DependencyObject owner)
        {
            _owner = owner;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OnFileDialog(CefSharp.IWebBrowser chromiumWebBrowser, CefSharp.IBrowser browser, CefSharp.CefFileDialogMode mode, string title, string defaultFilePath, List<string> acceptFilters, CefSharp.IFileDialogCallback callback)
        {
            // Returning false hands the request back to CEF instead of showing a dialog here.
            if (mode == CefSharp.CefFileDialogMode.Save)
            {
                return false;
            }

            if (mode == CefSharp.CefFileDialogMode.Open && WebBrowserManager.IsUploadFileFromLocalDisabled)
            {
                return false;
            }

            var ret = _owner.Dispatcher.Invoke<bool>(() =>
            {
                //CefFileDialogMode
                //Open = 0,  
                //OpenMultiple = 1, 
                //OpenFolder = 2, 
                //Save = 3, 
                if (mode == CefSharp.CefFileDialogMode.Open || mode == CefSharp.CefFileDialogMode.OpenMultiple)
                {
                    var parentWindow = Window.GetWindow(_owner);

                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    // Multiselect is on only for OpenMultiple, so plain Open gives back a single
                    // path.
                    openFileDialog.Multiselect = mode == CefSharp.CefFileDialogMode.OpenMultiple;

                    if (openFileDialog.ShowDialog(parentWindow) == true)
                    {
                        if (openFileDialog.FileNames.Length != 0)
                        {
                            // Only the first selected path is remembered, even when several are
                            // chosen.
                            LastOpenFilePathForUpload = openFileDialog.FileNames[0];
                        }
                        callback.Continue(openFileDialog.FileNames.ToList());
                        return true;
                    }
                }
                else if (mode == CefSharp.CefFileDialogMode.OpenFolder)
                {
                    using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        // The WinForms folder dialog needs an IWin32Window owner, so the WPF
                        // parent window is wrapped to expose its handle.
                        var winParentWindow = new WindowWrapper(Window.GetWindow(_owner));
                        var dr = folderBrowserDialog.ShowDialog(winParentWindow);
                        if (dr == System.Windows.Forms.DialogResult.OK)
                        {
                            // The callback gets the chosen folder together with every file and
                            // subfolder below it, not just the folder path.
                            var lstFiles = GetAllFiles(folderBrowserDialog.SelectedPath);
                            callback.Continue(lstFiles);
                            return true;
                        }
                    }
                }
                return false;
            });

            // Every dialog outcome that does not continue the callback ends here, so a cancelled
            // dialog cancels the request. The method then returns true because the request has
            // been answered either way.
            if (!ret)
            {
                callback.Cancel();
            }
            return true;
        }
    }
}
