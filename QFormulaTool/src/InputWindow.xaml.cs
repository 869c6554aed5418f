using System.Collections.Generic;
using System.Windows;
using TORREBEX.WPF.Controls;

namespace QFormulaTool
{
    /// <summary>
    /// 输入新公式的名称与简介；名称为空或与已有公式重名时不能确定。
    /// </summary>
    public partial class InputWindow : HsWindow
    {
        private readonly List<string> _existingNames;

        public InputWindow(List<string> existingNames)
        {
            InitializeComponent();
            _existingNames = existingNames ?? new List<string>();
        }

        /// <summary>输入的公式名称</summary>
        public new string Name { get; private set; }

        /// <summary>输入的公式简介</summary>
        public string Description { get; private set; }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            string name = (TbName.Text ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                TbError.Text = "公式名称不能为空";
                return;
            }
            if (_existingNames.Contains(name))
            {
                TbError.Text = "公式名称已存在";
                return;
            }
            Name = name;
            Description = TbDescription.Text;
            DialogResult = true;
        }
    }
}
