/*
 * Dialog content that creates a scene from a name and a rich-text description and saves it through
 * the data service. DialogResult is set only when the save reports no error, and the created
 * object stays readable through SceneInfo.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AddSceneUC.xaml 的交互逻辑
    /// </summary>
    public partial class AddSceneUC : UserControl
    {
        private AlphaContext _context;
        public AddSceneUC(AlphaContext context)
        {
            InitializeComponent();
            _context = context;
            this.DataContext = new AlphaWindowsViewModel();
        }
        public SceneInfo SceneInfo { get; private set; }

        private async void HsButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbModelName.Text))
            {
                _context.MessageBox.Show("请输入场景名称", Window.GetWindow(this));
                tbModelName.Focus();
                return;
            }

            // SceneInfo is set before saving, so a caller can still see it after a failed save.
            SceneInfo = new SceneInfo();
            SceneInfo.Name = tbModelName.Text;
            SceneInfo.Des = new TextRange(tbDescription.Document.ContentStart, tbDescription.Document.ContentEnd).Text;

            var result = await _context.DataService.AddSceneInfo(SceneInfo);

            if (result.HasError)
            {
                _context.MessageBox.Show("保存失败", Window.GetWindow(this));
                return;
            }
            var window = Window.GetWindow(this);
            // For a window shown with ShowDialog, setting DialogResult also closes it.
            window.DialogResult = true;
        }
    }
}
