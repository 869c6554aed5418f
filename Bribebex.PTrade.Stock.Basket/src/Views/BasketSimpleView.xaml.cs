/*
 * Gives the code-behind for a simple basket view. Once XAML initialization ends, it wires two
 * control handlers and labels the controls with the current fund account. Typed input is copied
 * into RealTextBox, and a button click is forwarded to RealEntrustBtn's command.
 */
using TORREBEX.WPF.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PboxGlobal = Bribebex.PBOXFAST.Infrastructure.Global;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// BasketSimpleView.xaml 的交互逻辑
    /// </summary>
    public partial class BasketSimpleView : UserControl
    {
        public BasketSimpleView()
        {
            InitializeComponent();
        }

        PboxGlobal Global;
        public override void EndInit()
        {
            base.EndInit();
            // Handlers are attached before the text is assigned below, so that assignment reaches
            // textbox2_TextChanged too, if the control raises the event for code-set text.
            textbox2.TextChanged += textbox2_TextChanged;
            button1.Click += button1_Click;
            // The direct cast throws InvalidCastException if the registered IGlobal is not the
            // PboxGlobal type.
            Global = (PboxGlobal)IoC.Get<IGlobal>();
            this.textbox2.Parent.Text = string.Format("请输入实盘成交数据，客户号（{0}）", Global.SecuUser.FundAccount);
            this.button1.Parent.Text = string.Format("选中的成交数据发送给成交服务（{0}）", Global.SecuUser.FundAccount);
            textbox2.Text = string.Format("请输入实盘成交数据，客户号（{0}）", Global.SecuUser.FundAccount);
            button1.Text = string.Format("选中的成交数据发送给成交服务模块（{0}）", Global.SecuUser.FundAccount);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Reuses RealEntrustBtn's command and parameter, so this button triggers the same
            // action as that button.
            RealEntrustBtn.Command.Execute(RealEntrustBtn.CommandParameter);
        }

        private void textbox2_TextChanged(object sender, EventArgs e)
        {
            // Keeps RealTextBox equal to textbox2 after every change.
            RealTextBox.Text = textbox2.Text;
        }
    }
}
