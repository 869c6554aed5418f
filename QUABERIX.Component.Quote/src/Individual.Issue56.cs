using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using QUABERIX.Common.Models;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// The my-stock group and the group operations that 031's quote list (OptionalStockViewModel)
    /// uses: the my-stock group is the first group, and a group that is added, removed or renamed is
    /// written back to the file and announced.
    /// </summary>
    public partial class IndividualManager
    {
        /// <summary>组名</summary>
        public event Action<string> OnAddIndividualGroup;

        /// <summary>组名</summary>
        public event Action<string> OnRemoveIndividualGroup;

        /// <summary>旧组名、新组名</summary>
        public event Action<string, string> OnRenameIndividualGroup;

        /// <summary>自选股组：第一组；还没有组时为新建第一组时用的名字</summary>
        public string IndividualStockName
        {
            get { return GetIndividualGroup().FirstOrDefault() ?? "自选股"; }
        }

        public List<QuoteCode> GetIndividualStock()
        {
            return GetIndividualStock(IndividualStockName);
        }

        public void AddIndividualStock(string prodCode, string marketCode)
        {
            AddIndividualStock(prodCode, marketCode, IndividualStockName);
        }

        /// <summary>新建一个空组；名字为空或已有时不建</summary>
        public bool AddIndividualGroup(string name)
        {
            lock (_groups)
            {
                if (string.IsNullOrWhiteSpace(name) || _groups.Any(g => g.Key == name)) return false;
                _groups.Add(new KeyValuePair<string, List<QuoteCode>>(name, new List<QuoteCode>()));
                Save();
            }
            OnAddIndividualGroup?.Invoke(name);
            return true;
        }

        /// <summary>删除一个组（自选股组除外）</summary>
        public bool RemoveIndividualGroup(string name)
        {
            lock (_groups)
            {
                if (name == IndividualStockName || _groups.RemoveAll(g => g.Key == name) == 0) return false;
                var item = GroupElement(name);
                item?.ParentNode.RemoveChild(item);
                Save();
            }
            OnRemoveIndividualGroup?.Invoke(name);
            return true;
        }

        /// <summary>改组名；新名字为空或已有时不改</summary>
        public bool RenameIndividualGroup(string oldName, string newName)
        {
            lock (_groups)
            {
                int index = _groups.FindIndex(g => g.Key == oldName);
                if (index < 0 || string.IsNullOrWhiteSpace(newName) || _groups.Any(g => g.Key == newName)) return false;
                _groups[index] = new KeyValuePair<string, List<QuoteCode>>(newName, _groups[index].Value);
                GroupElement(oldName)?.SetAttribute("Title", newName);
                Save();
            }
            OnRenameIndividualGroup?.Invoke(oldName, newName);
            return true;
        }

        private XmlElement GroupElement(string name)
        {
            return _document?.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("Title") == name);
        }
    }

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
