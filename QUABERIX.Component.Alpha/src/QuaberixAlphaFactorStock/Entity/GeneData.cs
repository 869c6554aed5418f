/*
 * A plain settable record implementing TBase. It carries a factor's identifiers, name,
 * description, flag, operator, parameter, unit, source and company as strings, plus an integer ID.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class GeneData : TBase
    {
        public string Desc { get; set; }

        public string Flag { get; set; }

        public string FactorId { get; set; }

        public string FactorName { get; set; }

        /// <summary>
        /// Holds child records of the same type, so records can nest into a tree. It has no
        /// initializer, so it is null until set, and code walking the tree must check it.
        /// </summary>
        public List<GeneData> Item { get; set; }

        public string PFactorId { get; set; }

        public string Operator { get; set; }

        public string IndId { get; set; }

        public string Param { get; set; }

        public string Unit { get; set; }

        public int ID { get; set; }

        public string FactorSource { get; set; }

        public string CompanyID { get; set; }
    }
}
