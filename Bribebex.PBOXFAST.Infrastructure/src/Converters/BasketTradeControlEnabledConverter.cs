/*
 * Decides whether a control on the basket-trading screen should be enabled. It works as a WPF
 * value converter that can be written straight into XAML markup. The bound value is the current
 * basket state, compared by its ToString text with the Const.BasketType constants. The
 * ConverterParameter is the control's name, compared with the Const.ControlName constants. Each
 * recognised state has its own switch that returns true for the controls allowed in that state;
 * any unlisted control, unknown state or null state gives false. ConvertBack is not supported, so
 * the binding may only carry values from source to target.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// 相关控件是否可用的转换器
    /// </summary>
    public class BasketTradeControlEnabledConverter : WPF.Core.MarkupExtensions.InstanceMarkupExtension<BasketTradeControlEnabledConverter>, IValueConverter
    {
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value">装换值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns> 转换结果</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Starts as false, so a control stays disabled unless a case turns it on. Every branch
            // below assigns this before the single return at the end.
            bool returnResult = false;

            // A null basket state disables every control: the listed names and the default case
            // all give false. parameter.ToString() still runs here, so a binding with no
            // ConverterParameter throws NullReferenceException even when the state is null.
            if (value == null)
            {
                // Control names are matched through parameter.ToString(). Any ConverterParameter
                // whose text exactly equals a Const.ControlName value therefore selects that case;
                // any other text goes to default.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                    case Const.ControlName.SelectTradeAccountBtn:
                    case Const.ControlName.IsPrivateBasket:
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.BtnEmailSetting:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }

            else if (value.ToString() == Const.BasketType.NullBasket)
            {
                // NullBasket state: only the identifying fields (GroupName, BasketCode,
                // BucketNumber), the trade-account selector and the IsPrivateBasket choice are
                // editable. Every action button and the other fields are off. For example,
                // parameter BasketCode returns true and BtnSaveBasket returns false.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                    case Const.ControlName.SelectTradeAccountBtn:
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = true;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.BtnEmailSetting:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
            else if (value.ToString() == Const.BasketType.NewBasket)
            {
                // NewBasket state: only GroupName, BasketCode and BucketNumber return true. Unlike
                // NullBasket, SelectTradeAccountBtn and IsPrivateBasket are false here. For
                // example, parameter BucketNumber gives true and IsPrivateBasket gives false.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                        returnResult = true;
                        break;
                    case Const.ControlName.SelectTradeAccountBtn:
                    case Const.ControlName.IsPrivateBasket:
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.BtnEmailSetting:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
                // 清舱后
            else if (value.ToString() == Const.BasketType.ClearBasket)
            {
                // ClearBasket state: every listed case and the default give false, so no control
                // handled by this converter is enabled while the basket is in this state.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                    case Const.ControlName.SelectTradeAccountBtn:
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = false;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.BtnEmailSetting:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
                // 已清舱
            else if (value.ToString() == Const.BasketType.EndedClearBasket)
            {
                // EndedClearBasket state: the add, upload, load, hold-compare and individual-hold
                // buttons and BasketName are enabled, and the identifying fields are locked.
                // BtnSaveBasket, BtnEmailSetting and LiquidationMarketValue have no case here, so
                // they reach default and give false.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                    case Const.ControlName.SelectTradeAccountBtn:
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = false;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                        returnResult = true;
                        break; 
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
                // 持仓对比
            else if (value.ToString() == Const.BasketType.Holding)
            {
                // Holding state: only BtnTradeHoldCompare, BtnGetIndividualHold,
                // LiquidationMarketValue and HasHedgeProtocal return true. BtnSaveBasket and
                // BtnEmailSetting are not listed and fall to default false. For example, parameter
                // LiquidationMarketValue gives true and BtnLoadBasket gives false.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                    case Const.ControlName.SelectTradeAccountBtn:
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = false;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BasketName:
                        returnResult = false;
                        break;
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = true;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
                // 成份股调整
            else if (value.ToString() == Const.BasketType.ComponentStockEdit)
            {
                // ComponentStockEdit state: the identifying fields and IsPrivateBasket are locked.
                // The account selector and every content button, BtnSaveBasket included, are
                // enabled, and of the listed controls only BtnEmailSetting stays off. For example,
                // parameter BtnSaveBasket gives true and GroupName gives false.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                        returnResult = false;
                        break;
                    case Const.ControlName.SelectTradeAccountBtn:
                        returnResult = true;
                        break;
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = false;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = true;
                        break;
                    case Const.ControlName.BtnEmailSetting:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
                // 移位
            else if (value.ToString() == Const.BasketType.TransferEditing)
            {
                // TransferEditing state: this matches ComponentStockEdit for the identifying
                // fields, the account selector, IsPrivateBasket and the six content controls. It
                // differs in that BtnSaveBasket, LiquidationMarketValue and HasHedgeProtocal are
                // false here. Saving is therefore not available in this state, although loading
                // and adding stocks are.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                        returnResult = false;
                        break;
                    case Const.ControlName.SelectTradeAccountBtn:
                        returnResult = true;
                        break;
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = false;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                        returnResult = true;
                        break;
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.BtnEmailSetting:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
                // 私有篮子
            else if (value.ToString() == Const.BasketType.Private)
            {
                // Private state: GroupName, BasketCode, BucketNumber and IsPrivateBasket return
                // true. Everything else, including SelectTradeAccountBtn and all action buttons,
                // returns false, so in this state only the basket's identity and privacy can be
                // edited.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                        returnResult = true;
                        break;
                    case Const.ControlName.SelectTradeAccountBtn:
                        returnResult = false;
                        break;
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = true;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = false;
                        break;
                    // BtnSaveBasket and BtnEmailSetting form their own case group but give the
                    // same false as the group above it.
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.BtnEmailSetting:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
                // 加载篮子
            else if (value.ToString() == Const.BasketType.LoadBasketEditing)
            {
                // LoadBasketEditing state: this gives the same result as ComponentStockEdit for
                // every listed control. The identifying fields, IsPrivateBasket and
                // BtnEmailSetting are off; the account selector, the content buttons,
                // BtnSaveBasket, LiquidationMarketValue and HasHedgeProtocal are on.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                        returnResult = false;
                        break;
                    case Const.ControlName.SelectTradeAccountBtn:
                        returnResult = true;
                        break;
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = false;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = true;
                        break;
                    case Const.ControlName.BtnEmailSetting:
                        returnResult = false;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
                // 备兑
            else if (value.ToString() == Const.BasketType.CoveredType)
            {
                // CoveredType state: this matches Private except for HasHedgeProtocal, which is
                // true here. For example, parameter HasHedgeProtocal gives true under CoveredType
                // but false under Private, while SelectTradeAccountBtn gives false under both.
                switch (parameter.ToString())
                {
                    case Const.ControlName.GroupName:
                    case Const.ControlName.BasketCode:
                    case Const.ControlName.BucketNumber:
                        returnResult = true;
                        break;
                    case Const.ControlName.SelectTradeAccountBtn:
                        returnResult = false;
                        break;
                    case Const.ControlName.IsPrivateBasket:
                        returnResult = true;
                        break;
                    case Const.ControlName.BtnAddBasketStock:
                    case Const.ControlName.BtnUploadBasketStock:
                    case Const.ControlName.BtnLoadBasket:
                    case Const.ControlName.BtnTradeHoldCompare:
                    case Const.ControlName.BtnGetIndividualHold:
                    case Const.ControlName.BasketName:
                    case Const.ControlName.LiquidationMarketValue:
                    case Const.ControlName.BtnSaveBasket:
                    case Const.ControlName.BtnEmailSetting:
                        returnResult = false;
                        break;
                    case Const.ControlName.HasHedgeProtocal:
                        returnResult = true;
                        break;
                    default:
                        returnResult = false;
                        break;
                }
            }
            else
            {
                // States are tested from top to bottom with exact, case-sensitive string equality.
                // A state whose text matches none of the Const.BasketType constants ends here and
                // disables the control without reading parameter at all.
                returnResult = false;
            }
            // The bool is returned boxed as object. targetType and culture are never consulted, so
            // the result is a bool whatever the type of the target property.
            return returnResult;
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value">装换值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域信息</param>
        /// <returns> 转换结果</returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values cannot be pushed back from the control to the basket state. A TwoWay or
            // OneWayToSource binding that reaches this method gets NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 实现自定义标记扩展的抽象方法
        /// </summary>
        /// <param name="serviceProvider">服务提供器</param>
        /// <returns>自定义标记扩展处理后的实例对象</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns this same instance as the converter. A markup-extension usage in XAML
            // therefore yields the converter object that XAML itself created for that usage.
            return this;
        }
    }
}
