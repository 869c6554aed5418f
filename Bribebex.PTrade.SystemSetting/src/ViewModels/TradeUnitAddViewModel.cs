/*
 * Backs the dialog for adding a trade unit: the user picks one of two unit types and enters a unit
 * number. Choosing a type sets the one-character flag AssetProp to '0' for SecuUnit or '7' for
 * CreUnit, which the managing view model reads after the dialog closes. OkCommand refuses an empty
 * number; otherwise it sets DialogResult to true and closes, while CancelCommand sets it to false
 * and closes.
 */
#region using

#endregion

using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.SystemSetting.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    ///     新增交易单元视图模型
    /// </summary>
    public class TradeUnitAddViewModel : Plugin
    {
        /// <summary>
        ///     初始化一个<see cref="T:Bribebex.PTrade.SystemSetting.ViewModels.TradeUnitAddViewModel" />类型的新实例。
        /// </summary>
        public TradeUnitAddViewModel()
        {
            // Only these two types are offered, and their order decides the default selected
            // below.
            UnitTypes = new List<TradeUnitEnum>
            {
                TradeUnitEnum.SecuUnit
                , TradeUnitEnum.CreUnit
            };
            // The first entry, SecuUnit, becomes the initial selection.
            UnitType = UnitTypes.First();
            // Setting '0' directly matches SecuUnit, so the flag is right whether or not the
            // setter's callback ran for the default.
            AssetProp = '0';
        }

        /// <summary>
        ///     交易单元类型
        /// </summary>
        public List<TradeUnitEnum> UnitTypes
        {
            get { return GetValue(() => UnitTypes); }
            set { SetValue(() => UnitTypes, value); }
        }

        /// <summary>
        ///     交易单元类型
        /// </summary>
        public TradeUnitEnum UnitType
        {
            get { return GetValue(() => UnitType); }
            set
            {
                // The callback maps the selected type to AssetProp: SecuUnit gives '0' and CreUnit
                // gives '7'; any other value leaves the flag unchanged.
                SetValue(() => UnitType, value, () =>
                {
                    if (UnitType == TradeUnitEnum.SecuUnit)
                    {
                        AssetProp = '0';
                        return;
                    }
                    if (UnitType == TradeUnitEnum.CreUnit)
                    {
                        AssetProp = '7';
                    }
                });
            }
        }

        /// <summary>
        ///     交易单元标识
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        ///     交易单元
        /// </summary>
        public string TradeUnit
        {
            get { return GetValue(() => TradeUnit); }
            set { SetValue(() => TradeUnit, value); }
        }

        /// <summary>
        ///     窗体对话结果。
        /// </summary>
        /// <value>If the dialog box has no return value, null.</value>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        ///     确认指令
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                // A new command object is built each time the property is read.
                return new DelegateCommand(() =>
                {
                    // Null and empty are both rejected; a number made only of spaces passes this
                    // check.
                    if (string.IsNullOrEmpty(TradeUnit))
                    {
                        MessageBox.Info("交易单元", "交易单元编号不能为空！");
                        // Focus returns to the unit field and the dialog stays open, leaving
                        // DialogResult unchanged.
                        Focus(() => TradeUnit);
                        return;
                    }

                    // DialogResult is set before TryClose so it is in place when the window
                    // closes; the manager adds the unit only when ShowDialog returns true.
                    DialogResult = true;
                    TryClose();
                });
            }
        }

        /// <summary>
        ///     取消指令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // A false result makes the manager's ShowDialog check fail, so no unit is
                    // added.
                    DialogResult = false;
                    TryClose();
                });
            }
        }
    }
}
