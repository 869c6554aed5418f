namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Enums
{
    /// <summary>
    /// How a back-test model computes its factors (AdvancedParams.model_calc_type): 0 without
    /// parameter values, 1 a custom combination.
    /// </summary>
    public enum ModelCalcType
    {
        None = 0,
        Custom = 1
    }
}
