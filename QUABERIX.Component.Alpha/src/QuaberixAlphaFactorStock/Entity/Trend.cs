/*
 * Describes one trend by its direction, start and end inflexions, a change value and point counts.
 * SumPoint starts at 1 and Section starts as an empty inflexion list.
 */
using QUABERIX.Component.Alpha.Common.Enums;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class Trend
    {
        public Direction Direction { get; set; }
        public Inflexion Start { get; set; }
        public Inflexion End { get; set; }
        public int SumPoint { get; set; } = 1;
        public double Chg { get; set; }
        public int ContainPointCount { get; set; }
        public List<Inflexion> Section { get; set; } = new List<Inflexion>();
    }
}
