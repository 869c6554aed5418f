/*
 * Describes a scene by id, name and text, with a date window whose defaults come from the clock at
 * creation: Start is one month before now, and End is now.
 */
using System;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class SceneInfo 
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Des { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime Start { get; set; } = DateTime.Now.AddMonths(-1);

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime End { get; set; } = DateTime.Now;
    }
}
