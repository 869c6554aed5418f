/*
 * Dialog content for entering a model name, which checks the name against sibling tree items
 * before closing its host window with a result. The host window is expected as the
 * CommandParameter of btnOk and btnCancel. Mouse clicks and the Enter and Escape keys all lead
 * into ClickOk or ClickCancel. With no selected item the entry counts as new; otherwise the
 * existing item's name is also handed to the validator. On a failed check an error box appears and
 * the window stays open.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.MessageBox;
using QUABERIX.Component.Alpha.Common.ViewModel;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AddModelUC.xaml 的交互逻辑
    /// </summary>
    public partial class AddModelUC : UserControl
    {
        /// <summary>
        /// Items whose TreeItemName values the entered name is checked against.
        /// </summary>
        List<AlphaTreeItem> _source;
        AlphaContext _alphaContext;
        AlphaTreeItem _selectItem;

        /// <summary>
        /// selectItem stays null for a new entry; a non-null value switches ClickOk to the overload
        /// that also receives the current name.
        /// </summary>
        public AddModelUC(List<AlphaTreeItem> source, AlphaContext alphaContext, AlphaTreeItem selectItem = null)
        {
            InitializeComponent();
            _alphaContext = alphaContext;
            _source = source;
            _selectItem = selectItem;
            this.KeyDown += AlphaWindows_KeyDown;
        }

        private void AlphaWindows_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)//回车键
            {
                var self = this.btnOk;
                // Without a window in CommandParameter the key press is ignored, since ClickOk
                // needs that window to close.
                if (self == null || self.CommandParameter == null) return;
                ClickOk(self);
            }
            else if (e.Key == Key.Escape)//返回
            {
                var self = this.btnCancel;
                if (self == null || self.CommandParameter == null) return;
                ClickCancel(self);
            }
        }

        private void HsButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is HsButton self) || self.CommandParameter == null) return;
            ClickOk(self);
        }

        private void ClickOk(HsButton btn)
        {
            Window window = btn.CommandParameter as Window;

            if (this._selectItem == null)
            {
                //New
                if (!_alphaContext.ConfigService.ValidatePropertyForName(_source, "TreeItemName", this.tbModelName.Text, out string unqiueMessage))
                {
                    _alphaContext.MessageBox.Show(AlphaMessageType.Error, "错误", unqiueMessage);
                    return;
                }
            }
            else
            {
                if (!_alphaContext.ConfigService.ValidatePropertyForName(_source, "TreeItemName", this.tbModelName.Text, this._selectItem.TreeItemName, out string unqiueMessage))
                {
                    _alphaContext.MessageBox.Show(AlphaMessageType.Error, "错误", unqiueMessage);
                    return;
                }
            }
            // Reached only after validation passes; a true DialogResult signals acceptance to the
            // code that opened the window with ShowDialog.
            window.DialogResult = true;
            window.Close();
        }

        private void HsButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (!(sender is HsButton self) || self.CommandParameter == null) return;
            ClickCancel(self);
        }

        private void ClickCancel(HsButton btn)
        {
            Window window = btn.CommandParameter as Window;
            window.DialogResult = false;
            window.Close();
        }
    }
}
