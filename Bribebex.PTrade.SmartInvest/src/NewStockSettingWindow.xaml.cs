/*
 * Loads the new-stock retest schedule into the dialog and writes it back when the user confirms.
 * The constructor reads the user's own "NewStockReTest" settings. If those hold no items, it falls
 * back to the shared robot config section of the same name. OK_Click stores the four values into
 * the user settings and saves the user config under "RobotUserConfig".
 */
namespace Bribebex.PTrade.SmartInvest
{
    using TORREBEX.WPF.Controls;
    using System;
    using System.Windows;
    using Bribebex.WPF.Core;
    using MessageBox = Bribebex.WPF.Core.MessageBox;

    public partial class NewStockSettingWindow : HsWindow
    {
        public NewStockSettingWindow()
        {
            InitializeComponent();

            // With no loaded config, the controls keep their XAML defaults.
            if (AIRobotStatic.Config != null)
            {
                var v = AIRobotContext.GetUserConfig("NewStockReTest", true);

                if (v.Items.Count == 0)
                {
                    v = AIRobotStatic.Config.AIRobotConfig["NewStockReTest"];
                }

                if (v.Items.Count > 0)
                {
                    // A missing key or a value that will not convert goes to the catch. The catch
                    // resets all four controls together, including any already filled in:
                    // yesterday's date, hour and minute 0, and disabled.
                    try
                    {
                        this.NewStockDatePicker.Value = Convert.ToDateTime(v["LastReTestDate"].Value);
                        this.HourTextBox.Value = Convert.ToDecimal(v["Hour"].Value);
                        this.MinuteTextBox.Value = Convert.ToDecimal(v["Minute"].Value);

                        this.NewStockCheckBox.IsChecked = Convert.ToBoolean(v["Enable"].Value);
                    }
                    catch
                    {
                        this.NewStockDatePicker.Value = DateTime.Now.AddDays(-1);
                        this.HourTextBox.Value = 0;
                        this.MinuteTextBox.Value = 0;

                        this.NewStockCheckBox.IsChecked = false;
                    }
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            var ret = AIRobotContext.GetUserConfig("NewStockReTest", false);
            if (ret != null)
            {
                ret["Enable"].Value = this.NewStockCheckBox.IsChecked.ToString();
                ret["Hour"].Value = this.HourTextBox.Value.ToString();
                ret["Minute"].Value = this.MinuteTextBox.Value.ToString();
                // The date is stored as text in AIRobotStatic.DateFormat, and an empty picker
                // saves yesterday instead.
                ret["LastReTestDate"].Value = (this.NewStockDatePicker.Value.HasValue ? this.NewStockDatePicker.Value.Value : DateTime.Now.AddDays(-1)).ToString(AIRobotStatic.DateFormat);
            }

            // The dialog closes with true only once the save succeeds. On failure it stays open
            // and shows an error message.
            try
            {
                AIRobotStatic.Config.AIRobotUserConfig.Save("RobotUserConfig");
                MessageBox.Success("保存成功！");
                this.DialogResult = true;
            }
            catch
            {
                MessageBox.Error("保存出错！");
            }
        }
    }
}
