/*
 * Backs a dialog that edits a detail template's name. SetSetting copies the name in, and the
 * confirm command sets DialogResult to true only when Validate accepts a non-empty name.
 */
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    internal class DetailTemplateSettingWindow : Setting, IDialogResult
    {
        public ICommand ComfirmCommand => new RelayCommand(Confirm);

        public string Name { get => GetValue(() => Name); set => SetValue(() => Name, value); }

        public bool? DialogResult { get => GetValue(() => DialogResult); set => SetValue(() => DialogResult, value); }

        public void SetSetting(DetailTemplateSetting setting)
        {
            Name = setting.Name;
        }

        private void Confirm()
        {
            if (Validate())
            {
                // A failed validation leaves DialogResult unchanged.
                DialogResult = true;
            }
        }

        public override bool Validate()
        {
            if (string.IsNullOrEmpty(Name))
            {
                // With no Container, the warning uses the standard WPF MessageBox. Otherwise
                // Container is hard-cast to FutureSpotArbitrage and that object's own message box
                // is used.
                if (Container == null)
                {
                    MessageBox.Show("分组名称不能为空");
                    return false;
                }
                ((FutureSpotArbitrage)Container).MessageBox.Show("分组名称不能为空", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }
    }
}
