/*
 * Dialog content for creating a scene from a name, a date range and a free-text description, then
 * saving it through the data service. The button handler validates in order: a non-empty name, the
 * name rules in ValidateNameForQuantModel, then the date range. It stops at the first failure with
 * a message and focus on that field. DialogResult is set only after the save returns without
 * error, and the built object is exposed through SceneInfo. The second constructor supplies
 * existing scenes so duplicates can be rejected; the first leaves that list null, which skips the
 * duplicate check.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AddSceneDetailUC.xaml 的交互逻辑
    /// </summary>
    public partial class AddSceneDetailUC : UserControl
    {
        private AlphaContext _context;
        private ObservableCollection<SceneInfo> _sceneCalendarLstSource;

        public AddSceneDetailUC(AlphaContext context)
        {
            InitializeComponent();
            _context = context;
            // The range defaults to the year up to now.
            dateStart.Value = DateTime.Now.AddYears(-1);
            dateEnd.Value = DateTime.Now;
            this.DataContext = new AlphaWindowsViewModel();
        }

        /// <summary>
        /// 添加仿真类型时调用
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sceneCalendarLstSource"></param>
        public AddSceneDetailUC(AlphaContext context, ObservableCollection<SceneInfo> sceneCalendarLstSource)
        {
            InitializeComponent();
            _context = context;
            _sceneCalendarLstSource = sceneCalendarLstSource;
            dateStart.Value = DateTime.Now.AddYears(-1);
            dateEnd.Value = DateTime.Now;
            this.DataContext = new AlphaWindowsViewModel();
        }

        public SceneInfo SceneInfo { get { return _sceneInfo; } }

        private SceneInfo _sceneInfo;

        private async void HsButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtName.Text))
            {
                _context.MessageBox.Show("请输入名称", Window.GetWindow(this));
                txtName.Focus();
                return;
            }

            if (!ValidateNameForQuantModel(txtName.Text, out string message))
            {
                _context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Warn, "添加失败", message, Window.GetWindow(this));
                txtName.Focus();
                return;
            }

            // A missing bound or an end that is not strictly after the start is rejected, so equal
            // values fail. The comparison uses the full date-times, before the Date truncation
            // below.
            if ((!dateEnd.Value.HasValue || !dateStart.Value.HasValue) || (dateEnd.Value.Value <= dateStart.Value.Value))
            {
                _context.MessageBox.Show("请输入正确的起止时间", Window.GetWindow(this));
                dateStart.Focus();
                return;
            }

            _sceneInfo = new SceneInfo();
            _sceneInfo.Name = txtName.Text;
            _sceneInfo.Start = dateStart.Value.Value.Date;
            _sceneInfo.End = dateEnd.Value.Value.Date;
            // A TextRange spanning the whole document yields the plain text of the rich text box.
            _sceneInfo.Des = new TextRange(tbDescription.Document.ContentStart, tbDescription.Document.ContentEnd).Text;

            // _sceneInfo is assigned before the save, so SceneInfo is non-null even when saving
            // fails.
            var result = await _context.DataService.AddSceneInfo(_sceneInfo);

            if (result.HasError)
            {
                _context.MessageBox.Show("新增失败", Window.GetWindow(this));
                return;
            }
            var window = Window.GetWindow(this);
            window.DialogResult = true;
        }

        /// <summary>
        /// A name made only of spaces fails here even though it passed the caller's IsNullOrEmpty
        /// check. Duplicates are matched on the trimmed name, so " A " clashes with an existing
        /// "A". The untrimmed text is still what gets stored.
        /// </summary>
        private bool ValidateNameForQuantModel(string newName, out string message)
        {
            bool valid = false;
            message = string.Empty;

            if (string.IsNullOrEmpty(newName.Trim()))
            {
                message = "名称不允许为空";
                return valid;
            }

            if (this._sceneCalendarLstSource != null && this._sceneCalendarLstSource.Any(p => p.Name == newName.Trim()))
            {
                message = "名称不允许重复";
                return valid;
            }

            valid = true;
            return valid;
        }

    }
}
