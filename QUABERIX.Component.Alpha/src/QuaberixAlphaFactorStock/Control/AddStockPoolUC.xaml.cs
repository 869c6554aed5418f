/*
 * Dialog content for naming a stock pool, which checks the name for uniqueness among existing
 * pools before closing the host window. Mouse clicks on the two buttons and the Enter and Escape
 * keys all reach ClickOK or ClickCancel. Both take the window from the button's CommandParameter.
 * A null selectItem means a new pool; otherwise the current pool's Name is also passed to the
 * validator. A failed check shows an error and leaves the window open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System.Collections.Generic;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.MessageBox;
using QUABERIX.Component.Alpha.Common.ViewModel;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AddStockPoolUC.xaml 的交互逻辑
    /// </summary>
    public partial class AddStockPoolUC : UserControl
    {
        /// <summary>
        /// Existing pools that the entered name is checked against, through the property named
        /// "Name".
        /// </summary>
        List<AlphaStockPoolModel> _source;
        AlphaContext _alphaContext;
        AlphaStockPoolModel _selectItem;
        public AddStockPoolUC(List<AlphaStockPoolModel> source, AlphaContext alphaContext, AlphaStockPoolModel selectItem = null)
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
                // Enter acts only when btnOk carries its window, matching the click path.
                if (self == null || self.CommandParameter == null) return;
                ClickOK(self);
            }
            else if (e.Key == Key.Escape)//返回
            {
                var self = this.btnCancel;
                // Escape closes the window with DialogResult false, the same as the cancel button.
                if (self == null || self.CommandParameter == null) return;
                ClickCancel(self);
            }
        }

        private void HsButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is HsButton self) || self.CommandParameter == null) return;
            ClickOK(self);
        }

        private void ClickOK(HsButton btn)
        {
            if (this._selectItem == null)
            {
                //New
                if (!_alphaContext.ConfigService.ValidatePropertyForName(_source, "Name", this.tbStockName.Text, out string unqiueMessage))
                {
                    _alphaContext.MessageBox.Show(AlphaMessageType.Error, "错误", unqiueMessage);
                    return;
                }
            }
            else
            {
                if (!_alphaContext.ConfigService.ValidatePropertyForName(_source, "Name", this.tbStockName.Text, this._selectItem.Name, out string unqiueMessage))
                {
                    _alphaContext.MessageBox.Show(AlphaMessageType.Error, "错误", unqiueMessage);
                    return;
                }
            }

            // The window is looked up only after validation, so nothing closes on an invalid name.
            var window = btn.CommandParameter as Window;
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
