/*
 * Holds a list of KLineInfo objects alongside a list of timestamped decimal values, both created
 * empty by the constructor.
 */
using System;
using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace SELLAFEN.CorrelationAnalysis
{
    public class KLineContainer
    {
        public IList<KLineInfo> KLines { get; set; }

        public List<ValueEntity> KLinesValue { get; set; }

        public class ValueEntity
        {
            public DateTime DateTime { get; set; }
            public Decimal Value { get; set; }
        }

        /// <summary>
        /// count only sets each list's initial capacity; a negative value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public KLineContainer(int count = 4)
        {
            this.KLines = new List<KLineInfo>(count);
            this.KLinesValue = new List<ValueEntity>(count);
        }
    }
}
