using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace QUABERIX.Component.Quote.Controls
{
    /// <summary>
    /// 期权合约选择窗口：列出所给市场的合约，双击或确定后 SelectedCode 为所选代码，取消时为空。
    /// </summary>
    public class OptionSelectedWnd : Window
    {
        private readonly ListBox _list = new ListBox();

        public string SelectedCode { get; private set; } = string.Empty;

        public OptionSelectedWnd(List<string> marketCodes)
        {
            Width = 360;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var adapter = QuaberixContext.QuoteAdapter;
            var products = adapter == null ? new List<QuoteSnapshot>()
                : adapter.GetProductList(marketCodes.Select(m => new QuoteCode { MarketCode = m })).ToList();
            _list.ItemsSource = products.OrderBy(p => p.ProdCode).ToList();
            _list.DisplayMemberPath = "ProdCode";
            _list.MouseDoubleClick += (s, e) => Confirm();

            var ok = new Button { Content = "确定", Width = 80, Margin = new Thickness(4), IsDefault = true };
            ok.Click += (s, e) => Confirm();
            var cancel = new Button { Content = "取消", Width = 80, Margin = new Thickness(4), IsCancel = true };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(_list);
            Content = panel;
        }

        private void Confirm()
        {
            if (_list.SelectedItem is QuoteSnapshot snapshot)
            {
                SelectedCode = snapshot.ProdCode;
                DialogResult = true;
            }
        }
    }
}
