namespace SELLAFEN.Common.ConstantDefinition
{
    /// <summary>Leg codes of a two-leg spread: the first leg is A in the formula, the second B.</summary>
    public static class LegState
    {
        public const string OneLeg = "1";
        public const string TwoLeg = "2";
    }

    /// <summary>Operator codes between the two legs; "2" divides by the second leg.</summary>
    public static class ArithmeticOperator
    {
        public const string Pow = "2";
    }
}
