/*
 * Persists a DevExpress GridControl's column layout as an XML file under XmlConfig.DataStorePath,
 * named by the XMLPath property. The layout is restored once when the grid loads, after the file
 * is checked to parse as XML. It is also restored whenever XMLPath changes while attached, and it
 * is saved each time the grid loses focus. Exceptions are caught and logged, so a missing or
 * broken file leaves the grid's current layout in place.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interactivity;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    /// <summary>
    /// datagrid列保存、加载
    /// </summary>
    public class LayoutSaveRestoreBehavior : Behavior<GridControl>
    {
        /// <summary>
        /// DependencyProperty for the layout file path.
        /// </summary>
        public static readonly DependencyProperty XMLPathProperty =
            DependencyProperty.Register("XMLPath", typeof(string), typeof(LayoutSaveRestoreBehavior),
                new FrameworkPropertyMetadata(OnPropertyChanged));
        public string XMLPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)GetValue(XMLPathProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(XMLPathProperty, value); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Before the behavior is attached, AssociatedObject is null, so a value set then
                // is not restored here; OnLoaded loads it later.
                GridControl grid = (d as LayoutSaveRestoreBehavior)?.AssociatedObject;
                if (grid != null)
                {
                    string path = Path.Combine(XmlConfig.DataStorePath, e.NewValue.ToString());
                    // A missing file is skipped, and no validity check runs on this path.
                    if (File.Exists(path))
                    {
                        grid.RestoreLayoutFromXml(path);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.LostFocus += OnLostFocus;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The directory is created on demand so the first save can succeed.
                if (!Directory.Exists(XmlConfig.DataStorePath))
                {
                    Directory.CreateDirectory(XmlConfig.DataStorePath);
                }
                // An empty name would point at the directory itself, so nothing is saved.
                if (this.XMLPath.Length > 0)
                {
                    this.AssociatedObject.SaveLayoutToXml(Path.Combine(XmlConfig.DataStorePath, this.XMLPath));
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var xmlFile = Path.Combine(XmlConfig.DataStorePath, XMLPath);
                // A missing file means the grid keeps the layout built from its own definition.
                if (!File.Exists(xmlFile))
                {
                    // 如果文件不存在则直接返回，由外部数据全新生成
                    return;
                }
                // A file that does not parse is left untouched and only a warning is logged.
                if (!IsValidXml(xmlFile))
                {
                    UcfContext.LogWarn($"布局文件格式错误，{xmlFile} 将被忽略。请检查格式或删除文件。");
                    return;
                }
                AssociatedObject.RestoreLayoutFromXml(xmlFile);
                return;
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                // Runs on every exit path, including the early returns and exceptions, so a
                // restore is attempted only on the first load.
                AssociatedObject.Loaded -= OnLoaded;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Loaded needs no removal here because OnLoaded already removed it.
            AssociatedObject.LostFocus -= OnLostFocus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsValidXml(String fileName)
        {
            try
            {
                // DTDs are prohibited and no resolver is set, so parsing does not fetch external
                // content.
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                using (var reader = XmlReader.Create(fileName, settings))
                {
                    // The loaded document is discarded; only whether parsing throws matters.
                    var document = XDocument.Load(reader);
                }
                return true;
            }
            catch
            {
                // Any failure, including an unreadable file, is reported as invalid.
                return false;
            }
        }
    }

}
