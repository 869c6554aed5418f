/*
 * Holds the edit-dialog values for order size bounds and limit handling, with defaults of Discard,
 * a 1,000,000 maximum and a 100 minimum. Pressing OK validates that the maximum is not below the
 * minimum, then saves and closes the dialog with a true result.
 */
using System;
using System.ComponentModel;
using TORREBEX.WPF.Core;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// 其他设置
    /// </summary>
    public class AlgoOtherSetting : Editor
    {
        public int MaxOrderAmount
        {
            get;
            set;
        }

        public int MinOrderAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the two amount properties, which are plain auto-properties, this value is stored
        /// through the base class GetValue/SetValue.
        /// </summary>
        public LimitHandleMode LimitHandleMode
        {
            get
            {
                return GetValue(() => LimitHandleMode);
            }
            set
            {
                SetValue(() => LimitHandleMode, value);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlgoOtherSetting()
        {
            this.LimitHandleMode = LimitHandleMode.Discard;
            this.MaxOrderAmount = 1000000;
            this.MinOrderAmount = 100;
        }

        /// <summary>
        /// 点击确定按钮
        /// </summary>
        protected override void OnOK()
        {
            try
            {
                // If validation fails, the dialog stays open and nothing is saved.
                if (this.Validate())
                {
                    this.Save();
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // An exception from Validate or Save is shown to the user, and DialogResult is
                // left unset.
                QCControl container = Container as QCControl;
                container.MessageBox.Show(ex.Message, "错误", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            QCControl container = Container as QCControl;
            //验证
            if (this.MaxOrderAmount < this.MinOrderAmount)
            {
                container.MessageBox.Show("单笔最大委托数量不能小于最小委托数量！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }

            return true;
        }
    }
}
