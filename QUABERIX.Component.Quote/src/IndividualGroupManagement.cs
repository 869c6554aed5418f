using System;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 自选股分组管理窗口：列出各组，按输入的名字新建、改名或删除选中的组。
    /// </summary>
    public class IndividualGroupManagement : Window
    {
        private readonly ListBox groups = new ListBox { Height = 200 };
        private readonly TextBox name = new TextBox();

        public IndividualGroupManagement(int width)
        {
            Title = "自选股分组管理";
            Width = width;
            SizeToContent = SizeToContent.Height;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(Button("新建", () => UserContext.IndividualManager.AddIndividualGroup(name.Text)));
            buttons.Children.Add(Button("改名", () => UserContext.IndividualManager.RenameIndividualGroup(groups.SelectedItem as string, name.Text)));
            buttons.Children.Add(Button("删除", () => UserContext.IndividualManager.RemoveIndividualGroup(groups.SelectedItem as string)));
            var panel = new StackPanel();
            panel.Children.Add(groups);
            panel.Children.Add(name);
            panel.Children.Add(buttons);
            Content = panel;
            Refresh();
        }

        private Button Button(string text, Func<bool> action)
        {
            var button = new Button { Content = text };
            button.Click += (s, e) => { if (action()) Refresh(); };
            return button;
        }

        private void Refresh()
        {
            groups.ItemsSource = UserContext.IndividualManager.GetIndividualGroup();
        }
    }
}
