/*
 * Groups four string lists and one int-to-string dictionary of options. Each starts empty at
 * construction, so callers can add to or enumerate any of them without a null check.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class ApiImpConfig
    {
        public List<string> CompareSouce { get; set; } = new List<string>();

        public List<string> WeightSouce { get; set; } = new List<string>();

        public List<string> ProfitSouce { get; set; } = new List<string>();

        public List<string> FactorMethod { get; set; } = new List<string>();

        public Common.SerializableDictionary<int, string> GearTypeSource { get; set; }

        =new Common.SerializableDictionary<int, string>();
    }
}
