/*
 * Kinds of input control used to enter a strategy parameter.
 */
namespace Bribebex.PBOXFAST.Strategy
{
    public enum InputType
    {
        //文本框类型参数输入
        TextBox,
        //复选框类型参数输入
        CheckBox,
        //选择器类型参数输入
        Selector,
        //时间选择框类型参数输入
        DateTimePicker
    }
}
