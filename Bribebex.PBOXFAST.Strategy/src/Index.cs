using System.Collections.Generic;
using System.Xml.Serialization;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>Defines an index <see cref="IIndex" /></summary>
    public abstract class Index : BindableBase, IIndex
    {
        #region 属性

        /// <summary>Gets or sets the snapshot.</summary>
        /// <value>The snapshot.</value>
        [XmlIgnore]
        public QuoteSnapshot Snapshot { get; set; }

        #endregion 属性

        #region 构造

        /// <summary>Initializes a new instance of the <see cref="Index" /> class.</summary>
        public Index()
            : base()
        {
            InitParameters();
        }

        #endregion 构造

        #region 获取KLine

        /// <summary>Gets all k lines.</summary>
        /// <param name="period">The period.</param>
        /// <returns>IList&lt;KLineInfo&gt;.</returns>
        protected IList<KLineInfo> GetAllKLines(KLinePeriod period = KLinePeriod.OneDay)
        {
            return QuaberixContext.QuoteAdapter.GetKLineByOffset(Snapshot.ProdCode, Snapshot.MarketCode, period, 0, -1);
        }

        /// <summary>Gets the k lines.</summary>
        /// <param name="period">The period.</param>
        /// <param name="count">The count.</param>
        /// <returns>IList&lt;KLineInfo&gt;.</returns>
        protected IList<KLineInfo> GetKLines(KLinePeriod period = KLinePeriod.OneDay
            , int count = 1000)
        {
            return QuaberixContext.QuoteAdapter.GetKLineByOffset(Snapshot.ProdCode, Snapshot.MarketCode, period, 0, -1, count);
        }

        /// <summary>Gets the k lines.</summary>
        /// <param name="beginTime"></param>
        /// <returns>IList&lt;KLineInfo&gt;.</returns>
        protected IList<KLineInfo> GetKLines(long beginTime)
        {
            long endTime = long.Parse(Snapshot.DataTime.ToString("yyyyMMdd"));
            return QuaberixContext.QuoteAdapter.GetKLineByRange(Snapshot.ProdCode, Snapshot.MarketCode, beginTime, endTime, KLinePeriod.OneDay, RightRecoveryMode.Forward);
        }

        /// <summary>Inits the parameters.</summary>
        protected virtual void InitParameters()
        {
        }

        #endregion 获取KLine

        public abstract object ProvideValue();
    }
}
