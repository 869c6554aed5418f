/*
 * Replaces Chromium's file chooser in a ChromiumWebBrowser with Windows dialogs. OnFileDialog
 * leaves saves, and plain Open requests when WebBrowserManager.nativeOpenFileDialogEnabled is set,
 * to CefSharp. Other requests run on the control's UI thread: a multi-file pick is passed back
 * with its first file kept in selectedPath, and a folder pick is expanded by GetFilesFromDir.
 * GetFileTypeDescription is a separate static registry lookup.
 */
using CefSharp;
using CefSharp.Wpf;
using TORREBEX.WPF.WebBrowser.CefSharp75;
using TORREBEX.WPF.WebBrowser.CefSharp75.Handlers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using WF = System.Windows.Forms;


namespace BrowserDialogs
{

	/// <summary>
	/// Handler to browse files for support control
	/// </summary>
	internal class FileDialogHandler : IDialogHandler
	{



		#region Property

		/// <summary>
		/// Selected file path
		/// </summary>
		private string selectedPath;

		public string GetSelectedPath()
		{
			return selectedPath;
		}

		public void SetSelectedPath(string path)
		{
			selectedPath = path;
		}

		/// <summary>
		/// Control
		/// </summary>
		private ChromiumWebBrowser chromiumWeb;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public FileDialogHandler(ChromiumWebBrowser _chromiumWeb)
		{
			chromiumWeb = _chromiumWeb;
		}

		/// <summary>
		/// Get all files as list<string> from directory
		/// </summary>
		/// <param name="directory">Parameter directory</param>
		/// <returns>Return as List<string></returns>
		private List<string> GetFilesFromDir(string directory)
		{
			// Lists the folder itself first, then each entry in the order GetFileSystemInfos
			// returns them, with each subfolder replaced by its own recursive listing; e.g. folder
			// A holding b.txt then subfolder C with d.txt gives A, A\b.txt, A\C, A\C\d.txt.
			List<string> files = new List<string>();
			files.Add(directory);
			DirectoryInfo dirInfo = new DirectoryInfo(directory);
			FileSystemInfo[] fileSystemInfos = dirInfo.GetFileSystemInfos();
			if (fileSystemInfos != null && fileSystemInfos.Count() > 0)
			{
				foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
				{
					if ((fileSystemInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
						files.AddRange(GetFilesFromDir(fileSystemInfo.FullName));
					else
						files.Add(fileSystemInfo.FullName);
				}
			}
			return files;
		}


		#region Method
		#region Method Public

		public static string GetFileTypeDescription(string extension)
		{
			// This is the answer when a registry key is missing: the configured default with any
			// trailing '|', '*' and '.' characters removed.
			string progId = AppCore.Definition._progIdDefaultExtension.TrimEnd('|', '*', '.');
			try
			{
				object classesRoot;
				using (RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(extension))
				{
					if (registryKey == null)
						return progId;

					// The extension key's default value names a class key, and that class key's
					// default value is the description returned. If the extension key has no
					// default value, OpenSubKey(null) below throws and the catch returns an empty
					// string, not the fallback.
					classesRoot = registryKey.GetValue(null);
				}
				using (RegistryKey openSubKey = Registry.ClassesRoot.OpenSubKey((string)classesRoot))
				{
					if (openSubKey == null)
						return progId;
					progId = (string)openSubKey.GetValue(null);
				}
			}
			catch
			{
				return string.Empty;
			}
			return progId;
		}


		/// <summary>
		/// Dispatchers to browse file or folder
		/// </summary>
		/// <param name="browserControl">Parameter IWebBrowser</param>
		/// <param name="browser">Parameter IBrowser</param>
		/// <param name="mode">Parameter CefFileDialogMode</param>
		/// <param name="flags">Parameter CefFileDialogFlags</param>
		/// <param name="title">Parameter Title</param>
		/// <param name="defaultFilePath">Parameter default file path</param>
		/// <param name="acceptFilters">Parameter list filter accepted</param>
		/// <param name="selectedAcceptFilter">Parameter filter selected</param>
		/// <param name="callback">Parameter IFileDialogCallback</param>
		/// <returns>Return true when the dialog was handled</returns>
		public bool OnFileDialog(IWebBrowser browserControl, IBrowser browser, CefFileDialogMode mode, CefFileDialogFlags flags, string title,
			string defaultFilePath, List<string> acceptFilters, int selectedAcceptFilter, IFileDialogCallback callback)
		{
			// Returning false hands the request to CefSharp's default dialog; saves always take
			// that path, and so do plain Open requests when the native-dialog switch is on.
			if (mode.HasFlag(CefFileDialogMode.Save))
				return false;
			else if (mode == CefFileDialogMode.Open && WebBrowserManager.nativeOpenFileDialogEnabled)
            {
				return false;
            }
			// Dialogs must be shown on the WPF thread that owns the control, so the work is
			// marshalled synchronously, and its bool says whether files were passed to the
			// callback.
			var result = chromiumWeb.Dispatcher.Invoke(() =>
			{
				//File dispatcher
				if (mode.HasFlag(CefFileDialogMode.OpenMultiple) || mode.HasFlag(CefFileDialogMode.Save))
				{

					Window window = Window.GetWindow(chromiumWeb);
					OpenFileDialog opfDialog = new OpenFileDialog();
					opfDialog.Multiselect = (mode.HasFlag(CefFileDialogMode.OpenMultiple));
					if (opfDialog.ShowDialog(window) == true)
					{
						if (opfDialog.FileNames.Length > 0)
						{
							SetSelectedPath(opfDialog.FileNames[0]);
						}
						callback.Continue(0, opfDialog.FileNames.ToList());
						return true;
					}
				}//Folder dispatcher                

				else if (mode.HasFlag(CefFileDialogMode.OpenFolder))
				{
					List<string> files = new List<string>();
					using (WF.FolderBrowserDialog folderBrowserDialog = new WF.FolderBrowserDialog())
					{
						WF.IWin32Window myWindow =
							new WindowWrapper(Window.GetWindow(chromiumWeb));
						if (folderBrowserDialog.ShowDialog(myWindow) == WF.DialogResult.OK)
						{
							files = GetFilesFromDir(folderBrowserDialog.SelectedPath);
							callback.Continue(selectedAcceptFilter, files);
							return true;
						}
					}
				}

				return false;
			});

			// A dismissed dialog, or a mode matching neither branch, must still be answered, so
			// the request is cancelled; true is returned in both cases because the callback has
			// been settled here.
			if (!result)
			{
				callback.Cancel();
			}

			return true;
		}
		#endregion
		#endregion
	}
}
