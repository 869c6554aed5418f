/*
 * Defines nine named input-control kinds, valued zero through eight in declaration order.
 */
namespace Bribebex.PTrade.Quantization.Models
{
    public enum StrategyMallControlDefine
    {
        NumberInput,
        TimeInput,
        DateInput,
        Select,
        Checkbox,
        Input,
        MultiSelect,
        Stock,
        Default
    }
}
